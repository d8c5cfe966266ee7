// Stand-in for MdlContracts.dll, the contract assembly of the host platform's setup program,
// which loads setup plug-ins (PosAggregatorSetup, PosShopSetup) and shows their control on a
// setup panel. Only the members the plug-ins implement.
using System.Windows.Forms;

namespace MdlContracts
{
    public interface IMdlPlugin
    {
        /// <summary>Hands the panel's parameters (a Msg in its text form) to the plug-in.</summary>
        void OnPanelLoad(string parameters);

        /// <summary>Returns the edited parameters (a Msg in its text form).</summary>
        string OnPanelSave();

        /// <summary>The control the host places on its panel.</summary>
        Control GetControl();
    }
}
