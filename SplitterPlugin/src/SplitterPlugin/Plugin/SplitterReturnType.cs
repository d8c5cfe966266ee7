/*
 * Fixed IReturnType that reports result 0 and null for the message, the POS error and the error
 * data.
 */
using ForwardContracts;

namespace SplitterPlugin.Plugin
{
    internal class SplitterReturnType : ForwardContracts.IReturnType
    {
        #region IReturnType Members

        public long Result() { return 0; }

        public string GetMessageError(){ return null; }

        public object GetErrorForPos() { return null; }

        public object GetErrorData() { return null; }

        #endregion
    }
}
