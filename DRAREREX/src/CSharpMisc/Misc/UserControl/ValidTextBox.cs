/*
 * A TextBox that filters input through the CheckPressKey event. isValidKey checks each typed
 * character and each character of pasted clipboard text, and input containing a rejected character
 * is dropped. A paste is all or nothing: one rejected character discards the whole clipboard text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Misc;

namespace CSharpMisc.Misc.UserControl
{
    public class ValidTextBox : TextBox
    {
        public ValidTextBox() : base()
        {
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // This runs after base raises KeyPress, so it overrides any Handled value set by
            // KeyPress subscribers.
            e.Handled = !isValidKey(e.KeyChar);
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_PASTE = 0x302;

            switch (m.Msg)
            {
                case WM_PASTE:
                    string text = Clipboard.GetText();
                    // The paste message never reaches base, so a rejected paste inserts nothing.
                    if (isValidPasteString(text))
                    {
                        Paste(text);
                    }
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private bool isValidPasteString(string text)
        {
            // All returns true for empty text, so an empty clipboard passes this check.
            return text.All(isValidKey);
        }

        private bool isValidKey(char ch)
        {
            // Character code 8 is accepted without creating event args.
            if (ch == 8)
            {
                return true;
            }

            var e = new ValidKeyEventArgs(ch);
            CSU.Call(this, CheckPressKey, e);
            return e.IsValidKey;
        }

        [Browsable(true)]
        public event EventHandler<ValidKeyEventArgs> CheckPressKey;
    }
}
