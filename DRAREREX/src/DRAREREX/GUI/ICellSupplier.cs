/*
 * Contract for objects that supply a cell's tooltip text and paint the cell themselves.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.GUI
{
    public interface ICellSupplier
    {
        string ToolTip { get; }      

        void PaintCell(Graphics g, Rectangle clip, Rectangle bounds, int rowIndex, DataGridViewElementStates state);
    }
}
