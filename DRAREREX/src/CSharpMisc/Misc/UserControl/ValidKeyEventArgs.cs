/*
 * Carries a typed character to validation handlers; IsValidKey starts true and handlers may clear
 * it.
 */
using System;

namespace CSharpMisc.Misc.UserControl
{
    public class ValidKeyEventArgs : EventArgs
    {
        public ValidKeyEventArgs(char keyChar)
        {
            IsValidKey = true;
            KeyChar = keyChar;
        }

        public char KeyChar { get; protected set; }
        public bool IsValidKey { get; set; }
    }
}
