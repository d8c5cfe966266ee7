/*
 * Builds a terminal picker from an incoming parameter message and packs the user's choice back
 * into a parameter string. OnPanelLoad reads every terminal's id and name. The shop whose id
 * equals the message's SourceId supplies the pre-checked ids, and terminals listed by any other
 * shop are left out of the offer. OnPanelSave writes the checked ids into one "terminals"
 * parameter, using the same separator and StringEncoder pairing that loading expects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DRAREREX.Misc;
using MdlContracts;
using System.Drawing;

namespace PosShopSetup.Plugin
{
  public class SetupPlugin : IMdlPlugin, IDisposable
  {
    private const string SHOP = "POSSHOP";
    private const string TERMINAL = "POS";

    private const string PARAM_COUNT = "count";
    private const string PARAM_ID = "id";
    private const string PARAM_NAME = "name";
    private const string PARAM_TERMINALS_LIST = "terminals";
    private const char SEPARATOR = ';';

    private UI.Selector _selector;

    public SetupPlugin()
    {
      DRAREREX.AppSetting.IntellectRoot.InitRoot();
      Application.EnableVisualStyles();

      _selector = new UI.Selector();
      _selector.Location = DEFAULT_LOCATION;
    }

    public void OnPanelLoad(string parameters)
    {
      Msg msg = new Msg(parameters);

      // список всех оконечников
      int terminal_cnt = msg.GetParamAsInt32(countParamName(TERMINAL));
      Dictionary<string, string> terminals = new Dictionary<string, string>();
      // Ids are dictionary keys, so a repeated id keeps the name from its last occurrence.
      for (int i = 0; i < terminal_cnt; i++)
        terminals[msg.GetParam(paramName(TERMINAL, PARAM_ID, i))]
          = msg.GetParam(paramName(TERMINAL, PARAM_NAME, i));

      IList<string> available = new List<string>();

      // список выделенных
      int shop_cnt = msg.GetParamAsInt32(countParamName(SHOP));
      for (int j = 0; j < shop_cnt; j++)
      {
        string id = msg.GetParam(paramName(SHOP, PARAM_ID, j));
        IList<string> listed = decodeTerminalsList(msg.GetParam(paramName(SHOP, PARAM_TERMINALS_LIST, j)));

        // With no matching shop, nothing is pre-checked, and with several, the last one wins; a
        // terminal also listed by another shop is removed even if this shop lists it.
        if (id == msg.SourceId)
          available = listed;
        else
          foreach (string term in listed)
            terminals.Remove(term);
      }

      // заполняем
      _selector.Setup(terminals, available);
    }

    public string OnPanelSave()
    {
      Msg par = new Msg(string.Empty);
      par.SetParam(PARAM_TERMINALS_LIST, encodeTerminalsList(_selector.GetSelected()));
      return par.ToString();
    }

    public System.Windows.Forms.Control GetControl()
    {
      return _selector;
    }

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion

    // --- paramater keys ---
    private string paramName(string obj, string param, int index)
    {
      // For example, terminal index 0 gives "POS.id.0", and countParamName(SHOP) gives
      // "POSSHOP.count".
      return string.Format("{0}.{1}.{2}", obj, param, index);
    }
    private string countParamName(string obj)
    {
      return string.Format("{0}.{1}", obj, PARAM_COUNT);
    }
    private IList<string> decodeTerminalsList(string param)
    {
      // Saved lists end with a separator, so RemoveEmptyEntries drops the empty piece after it;
      // entries that decode to null or empty are skipped too.
      string[] enc = param.Split(new char[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
      List<string> dec = new List<string>();
      foreach (string n in enc)
      {
        string name = StringEncoder.DecodeBase64(n);
        if (!string.IsNullOrEmpty(name))
          dec.Add(name);
      }
      return dec;
    }
    private string encodeTerminalsList(IList<string> terminals)
    {
      StringBuilder sb = new StringBuilder();
      foreach (string term in terminals)
        sb.Append(StringEncoder.EncodeBase64(term) + SEPARATOR);
      return sb.ToString();
    }

    /// <summary>
    /// Being static, this is set before the constructor reads it.
    /// </summary>
    private static readonly Point DEFAULT_LOCATION = new Point(5, 80);
  }
}
