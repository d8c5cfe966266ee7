/*
 * Binds a command's number to its handler, writes the fields every command shares, and then runs
 * the handler.
 */
using System;
using System.Xml;

namespace AlohaSpyPlugin
{
    public delegate string OnProcessDelegate( System.Xml.XmlDocument doc, System.Xml.XmlNode rootNode, string msg);
    public class ProcessElement {        
        protected string _FunctionNumber;        
        protected OnProcessDelegate _OnProcessDelegate;
        public ProcessElement (string functionNumber, OnProcessDelegate OnProcessDelegateFunc) {
            if (string.IsNullOrEmpty(functionNumber)) throw new ArgumentNullException("functionNumber");

            _FunctionNumber = functionNumber;
            _OnProcessDelegate = OnProcessDelegateFunc;
        }        

        /// <summary>
        /// FunctionNumber and FunctionCode are appended before the handler runs, which OnII needs
        /// so it can overwrite FunctionNumber. The handler's returned check number becomes a
        /// check_number element only when it is non-empty.
        /// </summary>
        public void Call(XmlDocument doc, XmlNode rootNode, string msg, string functionId) {
            // записываем общую информацию
            rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.FUNCTIONNUMBER)).InnerText = _FunctionNumber;
            rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.FUNCTIONCODE)).InnerText = functionId;
            string result = _OnProcessDelegate( doc, rootNode, msg); // call process handler
            if (!string.IsNullOrEmpty(result))
            {
                rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.CHECKNUMBER)).InnerText = result;
            }
        }
    }
}
