/*
 * Describes a window that can be shown with an owner, hidden, closed, moved and resized. It has
 * title, close-lock and mouse-capture settings, plus mouse and closed events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Misc.UICtrl
{
    public interface IUIForm
    {
        bool MouseCapture { set; }
        Point Location { get; set; }
        Size Size { get; set; }

        String Title { get; set; }

        bool CannotClose { get; set; }

        void Show(object owner);

        void Hide();

        void Close();

        event MouseEventHandler MouseUp;
        event MouseEventHandler MouseDown;
        event MouseEventHandler MouseMove;
        
        event EventHandler OnClosed;
    }
}
