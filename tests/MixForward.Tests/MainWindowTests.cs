using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MixForward;
using Xunit;

/// <summary>MixForward's main window, created in this process on its own UI thread and driven through its own menu items and handlers.</summary>
public class MainWindowTests
{
    [Fact]
    public void ClearHideToTrayRestoreAndExit()
    {
        // The window logs to "<running program>.LOG", here beside the test runner; it is removed at the end.
        string windowLog = Application.ExecutablePath + ".LOG";
        bool hadWindowLog = File.Exists(windowLog);
        MainForm form = null;
        Exception failed = null;
        var shown = new ManualResetEventSlim();
        var ui = new Thread(() =>
        {
            try
            {
                form = new MainForm();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            }
            catch (Exception e)
            {
                failed = e;   // an exception left on this thread would end the test runner
            }
        }) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        try
        {
            Assert.True(shown.Wait(MixForwardRun.Timeout), "window not shown: " + failed);
            var tray = (NotifyIcon)typeof(MainForm).GetField("notifyIcon1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Func<string, TextBox> pane = name => (TextBox)form.Controls.Find(name, true).Single();

            // Clear (menu bar) empties the upper-left and both right panes.
            string[] texts = On(form, () =>
            {
                foreach (string name in new[] { "leftupText", "leftdownText", "rightupText", "rightdownText" })
                {
                    pane(name).Text = "text of " + name;
                }
                form.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "Clear").PerformClick();
                return new[] { pane("leftupText").Text, pane("rightupText").Text, pane("rightdownText").Text, pane("leftdownText").Text };
            });
            Assert.Equal(new[] { "", "", "", "text of leftdownText" }, texts);

            // The close button hides the window to the tray; the program goes on.
            Assert.False(On(form, () => { form.Close(); return form.Visible || form.IsDisposed; }), "closing did not just hide the window");
            Assert.True(ui.IsAlive);

            // A double-click on the tray icon shows it again.
            MethodInfo doubleClick = typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
            On(form, () => doubleClick.Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) }));
            Assert.True(On(form, () => form.Visible && form.WindowState == FormWindowState.Normal), "not restored after close");

            // Minimizing (the window manager marks the window hidden) hides it to the tray as well.
            MinimizeAsWindowManager(On(form, () => form.Handle));
            Assert.True(MixForwardRun.WaitUntil(() => !On(form, () => form.Visible)), "minimizing did not hide the window");
            Assert.True(ui.IsAlive);

            // The tray menu's exit really closes it, and the program's message loop ends.
            On(form, () => { tray.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "exit").PerformClick(); return 0; });
            Assert.True(ui.Join(MixForwardRun.Timeout), "exit did not end the window");
            Assert.True(form.IsDisposed && failed == null, "not closed: " + failed);
        }
        finally
        {
            try
            {
                if (ui.IsAlive && form != null)
                {
                    form.BeginInvoke((Action)(() => { form.Dispose(); Application.ExitThread(); }));
                }
            }
            catch (InvalidOperationException)
            {
                // the window is gone already
            }
            ui.Join(MixForwardRun.Timeout);
            if (form != null)
            {
                // The form subscribed to the shared plug-in loader; later loads must not reach it.
                PluginLoader.Instance.OnLoadEnd -= (LoadEnd)Delegate.CreateDelegate(typeof(LoadEnd), form, "OnLoadModuleEnd");
                PluginLoader.Instance.OnLoadError -= (LoadError)Delegate.CreateDelegate(typeof(LoadError), form, "OnLoadModuleError");
            }
            if (!hadWindowLog)
            {
                File.Delete(windowLog);
            }
        }
    }

    [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
    [DllImport("libX11")] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
    [DllImport("libX11")] static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int count);
    [DllImport("libX11")] static extern int XFree(IntPtr data);
    [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);

    /// <summary>
    /// What a window manager does when the user minimizes a window: it puts _NET_WM_STATE_HIDDEN on the
    /// window's frame (Mono's toplevel window, parent of the form's handle). Xvfb runs no window manager.
    /// </summary>
    static void MinimizeAsWindowManager(IntPtr handle)
    {
        IntPtr display = XOpenDisplay(IntPtr.Zero);
        Assert.NotEqual(IntPtr.Zero, display);
        try
        {
            IntPtr root, parent, children;
            int count;
            Assert.NotEqual(0, XQueryTree(display, handle, out root, out parent, out children, out count));
            if (children != IntPtr.Zero)
            {
                XFree(children);
            }
            IntPtr hidden = XInternAtom(display, "_NET_WM_STATE_HIDDEN", false);
            XChangeProperty(display, parent, XInternAtom(display, "_NET_WM_STATE", false), new IntPtr(4) /* XA_ATOM */, 32, 0 /* PropModeReplace */, new[] { hidden }, 1);
        }
        finally
        {
            XCloseDisplay(display);   // flushes the change
        }
    }

    /// <summary>Runs f on the window's thread, bounded by MixForwardRun.Timeout.</summary>
    static T On<T>(Control form, Func<T> f)
    {
        IAsyncResult result = form.BeginInvoke(f);
        Assert.True(result.AsyncWaitHandle.WaitOne(MixForwardRun.Timeout), "window thread does not answer");
        return (T)form.EndInvoke(result);
    }
}
