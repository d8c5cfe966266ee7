using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ForwardContracts;
using DRAREREX.Misc;
using JsonPlugin;

namespace JsonPlugin
{
    /// <summary>
    /// Описывает класс плагина, принимающего входящие строки в формате JSON.
    /// </summary>
    public class JsonPluginClass : IPosPlugin2
    {
        #region Константы

        /// <summary>
        /// Имя узла в результирующем XML-документе, в котором содержатся все дочерние узлы.
        /// </summary>
        private const string TRANSACTION_BLOCK = "TransactionBlock";

        #endregion

        #region События

        /// <summary>
        /// Событие, говорящее о готовности новых данных.
        /// </summary>
        public event System.EventHandler<DataReadyEventArgs> OnDataReady;

        /// <summary>
        /// Событие, сообщающее о наступлении ошибки в процессах обработки данных.
        /// </summary>
        public event System.EventHandler<PosErrorEventArgs> OnPosError;

        #endregion

        #region События не используемые в работе

        /// <summary>
        /// Событие, сообщающее о том, что на устройство был отправлен ответ.
        /// Плагином не используется.
        /// </summary>
        public event System.EventHandler<ResponseEventArgs> OnResponse;

        #endregion

        #region Работа с плагином

        /// <summary>
        /// Возвращает тип плагина.
        /// </summary>
        /// <returns></returns>
        public string GetPluginType()
        {
            return "JsonPlugin";
        }

        /// <summary>
        /// Возвращает полное описание плагина.
        /// </summary>
        /// <returns></returns>
        public string GetFullDescription()
        {
            return "JsonPlugin";
        }

        /// <summary>
        /// Обрабатывает входящие данные (данные в формате JSON) и отправляет событие OnDataReady.
        /// </summary>
        /// <param name="data">Входящие данные.</param>
        /// <param name="info">Дополнительная информация.</param>
        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            try
            {
                // Without a subscriber or info, the data is dropped silently and no error is
                // raised.
                if (this.OnDataReady != null && info != null)
                {
                    // Invalid UTF-8 bytes are replaced rather than rejected.
                    string jsonInput = Encoding.UTF8.GetString(data);
                    // Only a flat object of string values fits this dictionary; nested objects or
                    // arrays fail and are reported through OnPosError.
                    var jsonDictionary = jsonInput.FromJson<Dictionary<string, string>>();

                    // Each key becomes an element name, so a key that is not a valid XML name
                    // throws and goes to OnPosError; duplicate names are allowed.
                    var root = new XElement(TRANSACTION_BLOCK, 
                        from kv in jsonDictionary 
                        select new XElement(kv.Key, kv.Value));

                    var xmlDocument = new XmlDocument();
                    // The LINQ to XML tree is round-tripped through text because the host's event
                    // argument takes an XmlDocument.
                    xmlDocument.LoadXml(root.ToString());

                    this.OnDataReady(this, new DataReadyEventArgs(info.Terminal, xmlDocument));
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including an exception thrown by an OnDataReady handler, is
                // reported here; with no OnPosError subscriber it is swallowed.
                CSU.Call(this, this.OnPosError, new PosErrorEventArgs(e));
            }
        }

        #endregion
    }
}
