/*
 * Turns a byte stream into XML transaction blocks, one block for each configured rule. The
 * constructor reads rules from an XML settings file next to the assembly. ProcessData collects the
 * characters that follow a '$' byte until CR or LF, then splits the line on commas. For each rule
 * it raises OnDataReady with the function number, a UTC timestamp and the fields that rule names.
 * The fields _sb and _isFenmeroAllow keep a partial line between calls, and any exception goes to
 * OnPosError.
 */
namespace VelreRio {

   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Text;
   using System.Xml;
   using System.IO;
   using ForwardContracts;
   using System.Xml.Serialization;
   using System.Xml.Linq;
   using DRAREREX.Misc;
   using System.Reflection;
   using System.Xml.Schema;

   public class VelreRioClass : IPosPlugin2 {
      private const string TRANSACTION_BLOCK = "TransactionBlock";
      private const string FUNCTION_NUMBER = "FunctionNumber";
      private const string TRANSACTION_TIMESTAMP = "TransactionTimestamp";
      private const string FenmeroSettingsFile = "FenmeroSettings.xml";

      private FenmeroSettings fenmeroSettings { get; set; }

      private const int BUFF_LENGTH = 5120;
      private bool _isFenmeroAllow;
      private int _currentPosition;

      private string folder {
         get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
      }

      private readonly StringBuilder _sb = new StringBuilder();

      /// <summary>
      /// There is no catch here, so a missing or malformed settings file makes construction throw.
      /// </summary>
      public VelreRioClass() {
         XmlSerializer serializer = new XmlSerializer(typeof(FenmeroSettings));
         using (TextReader reader = new StreamReader(Path.Combine(folder, FenmeroSettingsFile))) {
            fenmeroSettings = (FenmeroSettings)serializer.Deserialize(reader);
         }
      }

      public string GetPluginType() {
         return "VelreRio";
      }

      public string GetFullDescription() {
         return "VelreRio";
      }

      public void ProcessData(byte[] data, PluginAdditionalInfo info) {
         // With no subscriber the input is ignored entirely and no buffered state changes.
         if (OnDataReady != null) {
            try {
               for (int i = 0; i < data.Length; i++) {
                  // Zero bytes are dropped anywhere in the stream.
                  if (data[i] == 0) {
                     continue;
                  }

                  if (_currentPosition > BUFF_LENGTH) {
                     _currentPosition = 0;
                  }

                  // ASCII '$' turns capture on and is not stored itself.
                  if (data[i] == 36) {
                     _isFenmeroAllow = true;
                     continue;
                  }
                  else if (_isFenmeroAllow != true) {
                     continue;
                  }
                  else if (data[i] == 13 || data[i] == 10) {
                     var currentStr = _sb.ToString();
                     var items = currentStr.Split(new[] { ',' });

                     _isFenmeroAllow = false;
                     _sb.Clear();

                     if (items.Length <= 0) {
                        continue;
                     }

                     var dic = new Dictionary<string, string>();

                     int counter;
                     string itemKey;
                     for (counter = 0; counter < items.Length; counter++) {
                        // Fields are keyed by position, so "$A,B\r" gives item0 = "A" and item1 =
                        // "B".
                        itemKey = string.Format("item{0}", counter);
                        dic[itemKey] = items[counter];
                     }

                     // Read once per line, so every rule's block for that line carries the same
                     // timestamp.
                     var now = DateTime.UtcNow;

                     foreach (var rule in fenmeroSettings.Rules) {
                        var currentDic = new Dictionary<string, string>() {
                     {FUNCTION_NUMBER, "1"},
                     {TRANSACTION_TIMESTAMP, now.ToString("yyyy-MM-ddTHH:mm:ss.fff")}
                  };

                        // A rule only gets names that exist in this line; any name beyond the
                        // field count is absent from its block.
                        var needItems = dic.Keys.Where(o => rule.ItemNames.Contains(o)).ToArray();

                        foreach (var item in needItems) {
                           currentDic[item] = dic[item];
                        }

                        var xml = new XElement(TRANSACTION_BLOCK,
                           currentDic.Select(kv => new XElement(kv.Key, kv.Value))
                        );

                        var xmlDoc = new XmlDocument();
                        // Converted to XmlDocument because DataReadyEventArgs is built from one.
                        xmlDoc.LoadXml(xml.ToString());

                        OnDataReady(this, new DataReadyEventArgs(rule.TerminalId, xmlDoc));
                     }
                  }
                  else {
                     // Each byte maps to the character with the same code, so multi-byte text is
                     // not decoded.
                     _sb.Append(Convert.ToChar(data[i]));
                  }
               }
            } catch (Exception ex) {
               // One exception stops processing the remaining bytes of this call, and the partial
               // line and capture flag stay as they were.
               CSU.Call(this, OnPosError, new PosErrorEventArgs(ex));
            }
         }
      }

      public event EventHandler<DataReadyEventArgs> OnDataReady;
      public event EventHandler<ResponseEventArgs> OnResponse;
      public event EventHandler<PosErrorEventArgs> OnPosError;

      /// <summary>
      /// XmlSerializer maps these public fields to elements of the settings file.
      /// </summary>
      public class FenmeroRule {
         public string TerminalId;
         public string[] ItemNames;
      }

      public class FenmeroSettings {
         public FenmeroRule[] Rules;
      }
   }
}
