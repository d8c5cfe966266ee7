/*
 * Host loads one setup plug-in from a folder beside the test output and adds the plug-in's control
 * to a form. It passes the setup message to OnPanelLoad before the form is shown, and Save parses
 * the string from OnPanelSave into a Msg. The PosAggregator tests edit the slaves grid and the
 * shared editors, then check the saved SERVER union. The PosShop tests check which terminals are
 * offered and which are saved. Controls are found by their designer names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DRAREREX.Misc;
using MdlContracts;
using Xunit;

/// <summary>
/// A setup plug-in as the host's setup program runs it: loaded from its DLL by 007's PluginLoader,
/// its control shown in a form, OnPanelLoad, edits made in the control, OnPanelSave.
/// </summary>
sealed class Host : IDisposable
{
    /// <summary>
    /// Out is the folder above the test assembly's folder; each plug-in is expected in a subfolder
    /// named by part.
    /// </summary>
    static readonly string Out = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "..");

    public readonly IMdlPlugin Plugin;
    readonly Form _form = new Form();

    public Host(string part, string dll, string message)
    {
        // Single throws unless the DLL yields exactly one IMdlPlugin.
        Plugin = new PluginLoader(Path.Combine(Out, part), false).GetPluginInstances<IMdlPlugin>(dll).Single();
        _form.Controls.Add(Plugin.GetControl());
        // The message is loaded before Show, so the control is filled before it first appears.
        Plugin.OnPanelLoad(message);
        _form.Show();
        Application.DoEvents();
    }

    /// <summary>
    /// Single requires exactly one control with this name anywhere in the control's tree.
    /// </summary>
    public T Get<T>(string name) where T : Control => (T)Plugin.GetControl().Controls.Find(name, true).Single();

    public Msg Save() => new Msg(Plugin.OnPanelSave());

    public void Dispose()
    {
        // The form is closed and disposed first, then the plug-in if it is IDisposable.
        _form.Close();
        _form.Dispose();
        (Plugin as IDisposable)?.Dispose();
    }
}

public class PosAggregatorSetupTests
{
    /// <summary>
    /// After the header, params are name&lt;value&gt; pairs; SLAVE and SERVER are counted unions
    /// indexed by .N. SHOP1 has a server entry, SHOP2 only a slave entry.
    /// </summary>
    const string Message = "POSAGGREGATOR|1|SETUP|name<central>,days<30>,SLAVE.count<2>,SLAVE.id.0<SHOP2>,SLAVE.id.1<SHOP1>,"
        + "SERVER.count<1>,SERVER.slave.0<SHOP1>,SERVER.connectionstring.0<Provider=SQLOLEDB.1;Data Source=shop1;Initial Catalog=pos;User ID=sa;Password=secret>,"
        + "SERVER.user.0<sa>,SERVER.password.0<secret>,SERVER.timeout.0<120>,SERVER.active.0<1>,SERVER.guid.0<0f8fad5b-d9cb-469f-a165-70867728950e>,SERVER.flags.0<4>";

    static Host Open(string message = Message) => new Host("PosAggregatorSetup", "PosAggregatorSetup.dll", message);

    /// <summary>
    /// Single throws if the slave has no saved server or more than one.
    /// </summary>
    static Msg Server(Msg saved, string slave) => saved.GetUnion("SERVER").Single(s => s.GetParam("slave") == slave);

    /// <summary>Selects the slave's row and applies the shared editors to it, as the user does.</summary>
    static void Apply(Host host, string slave, string timeout, CheckState active)
    {
        DataGridView grid = host.Get<DataGridView>("slavesGridView");
        // Clearing the selection first makes the apply button reach only the chosen row.
        grid.ClearSelection();
        grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["_slave"].Value == slave).Selected = true;
        host.Get<TextBox>("timeoutTextBox").Text = timeout;
        host.Get<CheckBox>("activeCheckBox").CheckState = active;
        host.Get<Button>("applySettingsButton").PerformClick();
    }

    [Fact]
    public void SlavesAndDaysAreEditedAndSavedBackIntoTheMessage()
    {
        using (Host host = Open())
        {
            Apply(host, "SHOP2", "45", CheckState.Checked);
            host.Get<NumericUpDown>("numericUpDownDeepStorage").Value = 60;

            Msg saved = host.Save();
            Assert.Equal("central", saved.GetParam("name"));
            Assert.Equal(60, saved.GetParamAsInt32("days"));
            // SHOP2 had no server when loaded, so a second SERVER entry must be created on save.
            Assert.Equal(2, saved.GetCount("SERVER"));
            Msg shop1 = Server(saved, "SHOP1");
            // SHOP1 was not edited and must keep every value it was loaded with.
            Assert.Equal(120, shop1.GetParamAsInt32("timeout"));
            Assert.Equal("Provider=SQLOLEDB.1;Data Source=shop1;Initial Catalog=pos;User ID=sa;Password=secret", shop1.GetParam("connectionstring"));
            Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), shop1.GetParamAsGuid("guid"));
            Assert.Equal(4, shop1.GetParamAsInt32("flags"));
            Assert.True(shop1.GetParamAsBool("active"));
            Msg shop2 = Server(saved, "SHOP2");
            Assert.Equal(45, shop2.GetParamAsInt32("timeout"));
            Assert.True(shop2.GetParamAsBool("active"));
            // The new entry's connection string must name SHOP2's sqlexpress instance, and its
            // guid must be generated, not empty.
            Assert.Contains("data source=SHOP2\\sqlexpress", shop2.GetParam("connectionstring"), StringComparison.OrdinalIgnoreCase);
            Assert.NotEqual(Guid.Empty, shop2.GetParamAsGuid("guid"));
        }
    }

    [Fact]
    public void BulkTimeoutOfZeroFallsBackToTheDefault()
    {
        using (Host host = Open())
        {
            // Indeterminate is expected to leave active as loaded (1), while the timeout of 0
            // becomes the default of 300.
            Apply(host, "SHOP1", "0", CheckState.Indeterminate);
            Msg shop1 = Server(host.Save(), "SHOP1");
            Assert.Equal(300, shop1.GetParamAsInt32("timeout"));
            Assert.True(shop1.GetParamAsBool("active"));
        }
    }

    [Fact]
    public void TimeoutCellOfZeroIsRefused()
    {
        using (Host host = Open())
        {
            DataGridView grid = host.Get<DataGridView>("slavesGridView");
            grid.CurrentCell = grid.Rows[0].Cells["_timeout"];
            grid.BeginEdit(true);
            // Typing into the editing control and marking the cell dirty makes EndEdit run cell
            // validation as a user edit would.
            grid.EditingControl.Text = "0";
            grid.NotifyCurrentCellDirty(true);
            // EndEdit returns false when validation cancels the edit, and the row's ErrorText
            // carries the message.
            Assert.False(grid.EndEdit());
            Assert.Equal("The timeout must be a whole number greater than 0", grid.Rows[0].ErrorText);
        }
    }

    [Fact]
    public void ConnectionStringCellShowsThePasswordMasked()
    {
        using (Host host = Open())
        {
            DataGridView grid = host.Get<DataGridView>("slavesGridView");
            // FormattedValue is the displayed text, so only the display is masked; the stored
            // string still comes back whole on save.
            string shown = (string)grid.Rows[0].Cells["_connectionString"].FormattedValue;
            Assert.Contains("******", shown);
            Assert.DoesNotContain("secret", shown);
        }
    }

    [Fact]
    public void NewObjectWithoutDaysOpens()
    {
        // With no days and no SERVER entries, days must default to 1 and SHOP1's server timeout to
        // 300.
        using (Host host = Open("POSAGGREGATOR|2|SETUP|SLAVE.count<1>,SLAVE.id.0<SHOP1>"))
        {
            Msg saved = host.Save();
            Assert.Equal(1, saved.GetParamAsInt32("days"));
            Assert.Equal(300, Server(saved, "SHOP1").GetParamAsInt32("timeout"));
        }
    }
}

public class PosShopSetupTests
{
    /// <summary>
    /// Terminal ids are stored as base64 of their UTF-16 bytes, each followed by ';'.
    /// </summary>
    static string B64(string s) => Convert.ToBase64String(Encoding.Unicode.GetBytes(s));

    // Shop S1 owns terminal 1; terminal 3 belongs to shop S2; terminal 2 is free.
    static readonly string Message = "POSSHOP|S1|SETUP|POS.count<3>,POS.id.0<1>,POS.name.0<Till 1>,POS.id.1<2>,POS.name.1<Till 2>,"
        + "POS.id.2<3>,POS.name.2<Till 3>,POSSHOP.count<2>,POSSHOP.id.0<S1>,POSSHOP.terminals.0<" + B64("1") + ";>,"
        + "POSSHOP.id.1<S2>,POSSHOP.terminals.1<" + B64("3") + ";>";

    static Host Open() => new Host("PosShopSetup", "PosShopSetup.dll", Message);

    static string[] Saved(Host host) =>
        host.Save().GetParam("terminals").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(t => Encoding.Unicode.GetString(Convert.FromBase64String(t))).ToArray();

    [Fact]
    public void FreeTerminalIsTickedAndSaved()
    {
        using (Host host = Open())
        {
            CheckedListBox list = host.Get<CheckedListBox>("checkedListBox1");
            // Terminal 3 belongs to S2 and is not offered; the list shows names, not ids.
            Assert.Equal(new[] { "Till 1", "Till 2" }, list.Items.Cast<object>().Select(i => i.ToString()));
            // Before any change, S1's own terminal is already ticked and saved.
            Assert.Equal(new[] { "1" }, Saved(host));
            // Ticking Till 2 is saved at once; Save can be called again without reloading.
            list.SetItemChecked(1, true);
            Assert.Equal(new[] { "1", "2" }, Saved(host));
        }
    }

    [Fact]
    public void SelectAllWithAPreselectedTerminalSelectsAll()
    {
        using (Host host = Open())
        {
            CheckBox checkAll = host.Get<CheckBox>("checkAll");
            // CheckBox has no public PerformClick, so the protected OnClick is invoked to raise a
            // click as the user would.
            typeof(CheckBox).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(checkAll, new object[] { EventArgs.Empty });
            Assert.Equal(new[] { "1", "2" }, Saved(host));
        }
    }
}
