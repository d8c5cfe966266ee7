/*
 * Turns the message part of one Aloha spy line into XML fields. A two-letter command code selects
 * a ProcessElement from _functionNumber, and its handler matches the text against that command's
 * regex. The handler then appends one child element per named group to the transaction node.
 * Numeric fields are switched to a dot decimal separator and become "0" when absent. Handlers
 * return the current check number kept in _SelectedCheck, which persists between calls on the same
 * instance: OnTK and OnII set it, and later handlers report it until another open-ticket or
 * check-info line replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ForwardContracts;
using System.Security.Cryptography;
using System.Xml;

namespace AlohaSpyPlugin
{
    public class AlohaProcessor
    {
        private const string FLOAT_FROM_SEPARATOR = ",";
        private const string FLOAT_TO_SEPARATOR = ".";        

        /// <summary>
        /// Empty until an open-ticket or check-info line matches; while empty, ProcessElement.Call
        /// writes no check_number element.
        /// </summary>
        protected string _SelectedCheck = string.Empty;
        /// <summary>
        /// Keys are the two-letter codes captured from the line; each value pairs the number
        /// written to FunctionNumber with its handler. AlohaSpyPlugin.Process looks codes up here
        /// and raises an unknown-command error for any code not present.
        /// </summary>
        public Dictionary<string, ProcessElement> _functionNumber = new Dictionary<string, ProcessElement>();

        /// <summary>
        /// Parsing format for GetTotal: only the decimal separator is set, to ".", so parsing the
        /// normalized strings does not depend on the machine's culture.
        /// </summary>
        private System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();
        
        public AlohaProcessor()
        { 
        
            _nfi.NumberDecimalSeparator = FLOAT_TO_SEPARATOR;

            // Идентификаторы команд
            _functionNumber["TX"] = new ProcessElement("1", OnTX); // Tax
            _functionNumber["ST"] = new ProcessElement("2", OnST); // Registering. Subtotal
            _functionNumber["EO"] = new ProcessElement("3", OnEO); // Logout
            _functionNumber["EI"] = new ProcessElement("4", OnEI); // Logging in
            _functionNumber["TT"] = new ProcessElement("5", OnTT); // Payment. Total Due
            _functionNumber["IT"] = new ProcessElement("6", OnIT); // Сheck items
            _functionNumber["TK"] = new ProcessElement("7", OnTK); // Check Number (Open Ticket)
            // II is numbered 8 here, but OnII overwrites that number with 200, 201 or 202 when one
            // of its check patterns matches.
            _functionNumber["II"] = new ProcessElement("8", OnII); // Информация о чеке
            _functionNumber["VX"] = new ProcessElement("9", OnVX); // Cancelled. Removed            
            _functionNumber["AM"] = new ProcessElement("10",OnAM); // Payment by card Total
            _functionNumber["TI"] = new ProcessElement("11", OnTI); // After finishing ticket
            _functionNumber["NS"] = new ProcessElement("12", OnNS); // After registering all the positions of the check
            _functionNumber["CO"] = new ProcessElement("13", OnCO); // Cash withdrawal
            _functionNumber["CH"] = new ProcessElement("14", OnCH); // The change from the payment
            _functionNumber["CD"] = new ProcessElement("15", OnCD); // Contribution

        }
     

        #region Callback methods

        private KeyValuePair<string, Type> MakeStringParam(string name)
        { return new KeyValuePair<string, Type>(name, typeof(string)); }
        private KeyValuePair<string, Type> MakeDoubleParam(string name)
        { return new KeyValuePair<string, Type>(name, typeof(double)); }

        /// <summary>
        /// Runs rex once over the message and appends one element per parameter, in array order,
        /// whether or not the match succeeded, so a command always produces the same set of fields.
        /// On a failed match a double field becomes "0" and a string field stays empty. On success
        /// a double field goes through NormalizeNumber, so "143,49" becomes "143.49" and an empty
        /// group becomes "0". Each parameter name serves as both the regex group name and the XML
        /// element name.
        /// </summary>
        private string PostProcess(string source, XmlDocument doc, XmlNode rootNode, Regex rex, KeyValuePair<string, Type>[] paramNames)
        {
            Match mr = rex.Match(source);

            foreach (KeyValuePair<string, Type> param in paramNames) {
                string value = string.Empty;
                if (param.Value == typeof(double)) { 
                    // Double
                    if (mr.Success)
                    {
                        value = NormalizeNumber( mr.Groups[param.Key].Value);
                    }
                    else 
                    {
                        value = "0";
                    }
                }
                else
                { 
                    // String
                    if (mr.Success)
                        value = mr.Groups[param.Key].Value;
                }

                rootNode.AppendChild(doc.CreateElement(param.Key)).InnerText = value;
            }
            // PostProcess never changes the stored check number; it only passes it on to
            // ProcessElement.Call.
            return _SelectedCheck;
        }

        // Cash contribution
        // Paid In 300.00
        protected string OnCD(XmlDocument doc, XmlNode rootNode, string msg) {            
            // The pattern needs "Paid In", one whitespace character and then a tab, so "Paid In
            // \t300.00" gives paid_in "300.00".
            return PostProcess(msg, doc, rootNode, 
              regexCD,
                new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("paid_in")
              });
        }

        // Остаток
        //
        // Change Due 243.93
        protected string OnCH(XmlDocument doc, XmlNode rootNode, string msg) {
            // "Change Due\t243.93" gives change_due "243.93"; without a match the field is "0".
            return PostProcess(msg, doc, rootNode,
               regexCH,
                 new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("change_due")
              });
        }

        // Оплата получена. Конец оформления заказа
        protected string OnNS(XmlDocument doc, XmlNode rootNode, string msg) {
            // Adds no fields of its own, so the node holds only the common fields and, if one is
            // set, the current check number.
            return _SelectedCheck;
        }

        // Done tiket
        protected string OnTI(XmlDocument doc, XmlNode rootNode, string msg)
        {
            // Same as OnNS: only the common fields and the current check number are written.
            return _SelectedCheck;
        }

        // Снятие наличности
        protected string OnCO(XmlDocument doc, XmlNode rootNode, string msg) {
            // Needs "Paid Out", one whitespace character and a tab before the amount, like OnCD.
            return PostProcess(msg, doc, rootNode,
                regexCO, 
                  new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("paid_out")
              });
        }

        // Оплата картой
        // MASTER CARD       143.49
        protected string OnAM(XmlDocument doc, XmlNode rootNode, string msg) {
            // regexAM matches any text containing a tab, and the greedy card_type group runs up to
            // the last tab: "MASTER CARD\t143.49" gives card_type "MASTER CARD" and total
            // "143.49".
            return PostProcess(msg, doc, rootNode,
                regexAM,
                new KeyValuePair<string, Type>[] { 
                MakeStringParam("card_type"), 
                MakeDoubleParam("total")});
        }

        // Отменённый товар
        // Void:  БОРЩ С УТКОЙ И КОПЧ 141.55       1.000
        protected string OnVX(XmlDocument doc, XmlNode rootNode, string msg) {
            // Writes item_price and item_count, so Process also adds item_total for voided lines.
            // For example, "Void: NAME\t141.55\t1.000" gives item_name "NAME", price "141.55" and
            // count "1.000".
            return PostProcess(msg, doc, rootNode, 
                regexVX,
                new KeyValuePair<string, Type>[] { 
                MakeStringParam("item_name"),
                MakeDoubleParam("item_price"),
                MakeDoubleParam("item_count")});
        }

        // Запросить инфо по чеку
        protected string OnII(XmlDocument doc, XmlNode rootNode, string msg) {
            // The keys become the new FunctionNumber: 200 for order selected, 201 for check
            // closed, 202 for check added.
            Dictionary<string, Regex> patterns = new Dictionary<string, Regex>(); 
            patterns.Add("200", regexOrderSelected);
            patterns.Add("201", regexCheckClosed);
            patterns.Add("202", regexCheckAdded);

            // Every pattern is tried, and each match overwrites both FunctionNumber and the stored
            // check number, so if several match, the last one visited wins. With no match,
            // FunctionNumber stays 8 and the previous check number is kept.
            foreach (KeyValuePair<string, Regex> pattern in patterns) {    
                Match mr = pattern.Value.Match(msg);
            
                if (mr.Success)
                {
                    // Relies on ProcessElement.Call having appended FunctionNumber before calling
                    // this handler; without that node, SelectSingleNode returns null and this line
                    // throws.
                    rootNode.SelectSingleNode(AlohaXmlParams.FUNCTIONNUMBER).InnerText = pattern.Key;
                    _SelectedCheck = mr.Groups["check_number"].Value;
                }
            }
          
            return _SelectedCheck;
        }

        // Налог с чека
        // Tax		         6.35
        protected string OnTX(XmlDocument doc, XmlNode rootNode, string msg) {
            // "Tax\t6.35" gives tax "6.35".
            return PostProcess(msg, doc, rootNode, 
               regexTX,
                 new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("tax")
              });
        }
        
        // Exit from SRM
        protected string OnEO(XmlDocument doc, XmlNode rootNode, string msg) {
            // Returns the current check number only when the line contains "Log Out". Otherwise it
            // returns empty, so no check_number element is written. The stored value is not
            // cleared by a logout.
            Match mr = regexEO.Match(msg);
            
            if (mr.Success)
            {   
                return _SelectedCheck;
            }

            return string.Empty;
        }
        // Entering into SRM
        protected string OnEI(XmlDocument doc, XmlNode rootNode, string msg) {
            // cashier_name takes everything after "Log In" and one whitespace character; with no
            // match it is written empty.
            return PostProcess(msg, doc, rootNode,
              regexEI,
                new KeyValuePair<string, Type>[] { 
                MakeStringParam("cashier_name")
              });        
        }

        // Переход к оплате
        // Subtotal 147.84
        protected string OnST(XmlDocument doc, XmlNode rootNode, string msg) {
            return PostProcess(msg, doc, rootNode,
              regexST,
                new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("subtotal")
              });
        }

        // Open Ticket 170
        protected string OnTK(XmlDocument doc, XmlNode rootNode, string msg) {
            // Only digits are captured, so "Open Ticket 170" sets the stored check to "170". On no
            // match the previous check number is kept and returned.
            Match mr = regexTK.Match(msg);

            if (mr.Success) 
            {
                _SelectedCheck = mr.Groups["check_number"].Value; 
            }
            return _SelectedCheck;            
        }

        // Payment. Total due
        // Total Due    147.84
        protected string OnTT(XmlDocument doc, XmlNode rootNode, string msg) {
            // regexTT allows one or more tabs between "Total Due" and the amount.
            return PostProcess(msg, doc, rootNode,
               regexTT,
                new KeyValuePair<string, Type>[] {
                  MakeDoubleParam("total")
              });
        }



        // Если нужно нормализовать значение, то закинуть его в этот метод
        public string NormalizeNumber(string value) {
            // Only replaces every comma with a dot and maps empty text to "0". It neither trims
            // nor validates, so non-numeric text passes through unchanged.
            string result = value.Replace(FLOAT_FROM_SEPARATOR, FLOAT_TO_SEPARATOR);
            if (result.Length == 0) { result = "0"; }
            return result;
        }

        /// <summary>
        /// Both inputs are normalized, parsed with the dot-separator format and multiplied:
        /// "141.55" and "1.000" give 141.55. Convert.ToString uses the current culture, so the
        /// final NormalizeNumber swaps a comma separator back to a dot. Unparsable text throws
        /// FormatException, which Process catches.
        /// </summary>
        public string GetTotal(string item_price,string item_count) {
            string n_item_price = NormalizeNumber(item_price);
            string n_item_count = NormalizeNumber(item_count);
            double total = (double.Parse(n_item_price, _nfi) * double.Parse( n_item_count, _nfi));
            return NormalizeNumber(Convert.ToString(total));
        }
    
        /// <summary>
        /// regexIT is the broadest pattern and matches any message with two tabs. Because item_name
        /// is greedy, extra tabs stay in the name, while price and count come from the last two
        /// tab-separated parts: "A\tB\tC\tD" gives name "A\tB", price "C" and count "D".
        /// </summary>
        protected string OnIT(XmlDocument doc, XmlNode rootNode, string msg) {            
            return PostProcess(msg, doc, rootNode,
                regexIT,
                new KeyValuePair<string, Type>[] { 
                MakeStringParam("item_name"),
                MakeDoubleParam("item_price"),
                MakeDoubleParam("item_count") });            
        }

        #endregion

        #region RegularExpressions

        /// <summary>
        /// CD - Contribution
        /// </summary>
        Regex regexCD = new Regex("Paid\\sIn\\s\\t(?<paid_in>.+)");

        /// <summary>
        /// CH - Change
        /// </summary>
        Regex regexCH = new Regex("Change\\sDue\\t(?<change_due>.+)");

        /// <summary>
        /// CO - Withdrawal
        /// </summary>
        Regex regexCO = new Regex("Paid\\sOut\\s\\t(?<paid_out>.+)");

        /// <summary>
        /// AM - Payment by card
        /// </summary>
        Regex regexAM = new Regex("(?<card_type>.+)\\t(?<total>.+)");

        /// <summary>
        /// VX - Canceled (Cancelled)
        /// </summary>
        Regex regexVX = new Regex("Void:\\s(?<item_name>.+)\\t(?<item_price>.+)\\t(?<item_count>.+)");

        /// <summary>
        /// Used only by OnII, as is the next pattern; check_number captures digits only.
        /// </summary>
        Regex regexOrderSelected = new Regex("Order\\s(?<check_number>[0-9]+)\\sSelected");

        Regex regexCheckClosed = new Regex("Check\\s(?<check_number>[0-9]+)\\sClosed");

        /// <summary>
        /// Unlike the two patterns above, this one expects a "#" before the number.
        /// </summary>
        Regex regexCheckAdded = new Regex("Check\\s#(?<check_number>[0-9]+)\\sAdded");

        /// <summary>
        /// TX - Tax
        /// </summary>
        Regex regexTX = new Regex("Tax\\t(?<tax>.+)");

        /// <summary>
        /// EO - Log Out
        /// </summary>
        Regex regexEO = new Regex("Log Out");

        /// <summary>
        /// EI - Log In
        /// </summary>
        Regex regexEI = new Regex("Log In\\s(?<cashier_name>.+)");

        /// <summary>
        /// ST - Subtotal
        /// </summary>
        Regex regexST = new Regex("Subtotal\\t(?<subtotal>.+)");
                             
        /// <summary>
        /// TK - Open ticket
        /// </summary>
        Regex regexTK = new Regex("Open Ticket\\s(?<check_number>[0-9]+)");

        /// <summary>
        /// TT - Total Due
        /// </summary>
        Regex regexTT = new Regex("Total Due\t+(?<total>.+)");

        /// <summary>
        /// IT - Items - Товары 
        /// </summary>
        Regex regexIT = new Regex("(?<item_name>.+)\t(?<item_price>.+)\t(?<item_count>.+)");
        #endregion
    }
}
