/*
 * Turns on double buffering for a DataGridView, whose DoubleBuffered property is not public, by
 * setting it through reflection.
 */
using System.Reflection;
using System.Windows.Forms;

namespace CSharpMisc.UiCtrl
{
    public static class DataGridViewHelper
    {
        private const string DOUBLE_BUFFERED = "DoubleBuffered";

        public static void SetDoubleBuffered(DataGridView view)
        {
            // twice buffered
            if (view != null)
            {
                // NonPublic and Instance flags reach the protected property on the given view; a
                // null view is skipped.
                typeof (DataGridView).InvokeMember(DOUBLE_BUFFERED, BindingFlags.NonPublic | BindingFlags.Instance |
                                                                    BindingFlags.SetProperty, null, view,
                                                   new object[] {true});
            }
        }
    }
}
