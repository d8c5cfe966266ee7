/*
 * A checked list of terminals plus an all-box that mirror each other through the shared
 * _freezeChecking flag. Setup refills the list, and GetSelected returns the ids of the checked
 * items. Toggling the all-box sets every item, while toggling an item sets the all-box to
 * Unchecked, Checked or Indeterminate. Each handler raises the flag so the other ignores the
 * changes it causes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PosShopSetup.UI
{
  public class Selector : UserControl
  {
    public Selector()
    {
      InitializeComponent();
      DRAREREX.LocalizationForm.UILocalizer.Get().Localize(this);
      // Sorting uses ListItem.ToString, so items and GetSelected's ids follow name order, not
      // insertion order.
      checkedListBox1.Sorted = true;
    }

    public void Setup(Dictionary<string, string> available, IList<string> selected)
    {
      checkedListBox1.Items.Clear();

      // The list is already cleared, so if this fires the all-box handler, there are no items to
      // uncheck.
      checkAll.CheckState = CheckState.Unchecked;
      // Adding a checked item raises ItemCheck, which must not set the box from a partial list.
      _freezeChecking = true;
      foreach (KeyValuePair<string, string> item in available)
        checkedListBox1.Items.Add(new ListItem(item.Key, item.Value), selected.Contains(item.Key));
      _freezeChecking = false;
    }

    public IList<string> GetSelected()
    {
      List<string> selected = new List<string>();
      for (int i = 0; i < checkedListBox1.Items.Count; i++)
        if (checkedListBox1.GetItemChecked(i))
          selected.Add((checkedListBox1.Items[i] as ListItem).Id);
      return selected;
    }

    #region Events

    private bool _freezeChecking = false;
    private void checkAll_CheckedChanged(object sender, EventArgs e)
    {
      if (!_freezeChecking)
      {
        // Stops each SetItemChecked from recomputing the all-box through ItemCheck mid-loop.
        _freezeChecking = true;
        // Indeterminate leaves items untouched; only Checked or Unchecked is copied to all.
        if (checkAll.CheckState != CheckState.Indeterminate)
          for (int i = 0; i < checkedListBox1.Items.Count; i++)
            checkedListBox1.SetItemChecked(i, checkAll.Checked);
        _freezeChecking = false;
      }
    }

    private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (!_freezeChecking)
      {
        // Keeps the all-box change below from resetting every item.
        _freezeChecking = true;
        if (e.NewValue != e.CurrentValue)
        {
          // ItemCheck fires before the change, so the old count is adjusted by one: with 3 items
          // and 2 checked, checking the third gives 3, and the box becomes Checked.
          int check = checkedListBox1.CheckedItems.Count;
          check += e.NewValue == CheckState.Checked ? 1 : -1;
          if (check == 0)
            checkAll.CheckState = CheckState.Unchecked;
          else if (check == checkedListBox1.Items.Count)
            checkAll.CheckState = CheckState.Checked;
          else
            checkAll.CheckState = CheckState.Indeterminate;
        }
        _freezeChecking = false;
      }
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Displays Name and carries Id; Setup adds only these, so GetSelected's cast succeeds.
    /// </summary>
    private class ListItem
    {
      public string Id;
      public string Name;

      public ListItem(string id, string name)
      {
        this.Id = id;
        this.Name = name;
      }

      public override string ToString()
      {
        return Name;
      }
    }

    private System.Windows.Forms.CheckedListBox checkedListBox1;
    private System.Windows.Forms.CheckBox checkAll;
    private System.Windows.Forms.GroupBox groupBox1;

    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Selector));
      this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
      this.checkAll = new System.Windows.Forms.CheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // checkedListBox1
      // 
      this.checkedListBox1.AccessibleDescription = null;
      this.checkedListBox1.AccessibleName = null;
      resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
      this.checkedListBox1.BackgroundImage = null;
      this.checkedListBox1.CheckOnClick = true;
      this.checkedListBox1.Font = null;
      this.checkedListBox1.FormattingEnabled = true;
      this.checkedListBox1.Name = "checkedListBox1";
      this.checkedListBox1.ThreeDCheckBoxes = true;
      this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
      // 
      // checkAll
      // 
      this.checkAll.AccessibleDescription = null;
      this.checkAll.AccessibleName = null;
      resources.ApplyResources(this.checkAll, "checkAll");
      this.checkAll.BackgroundImage = null;
      this.checkAll.Font = null;
      this.checkAll.Name = "checkAll";
      this.checkAll.UseVisualStyleBackColor = true;
      this.checkAll.CheckedChanged += new System.EventHandler(this.checkAll_CheckedChanged);
      // 
      // groupBox1
      // 
      this.groupBox1.AccessibleDescription = null;
      this.groupBox1.AccessibleName = null;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.BackgroundImage = null;
      this.groupBox1.Controls.Add(this.checkedListBox1);
      this.groupBox1.Controls.Add(this.checkAll);
      this.groupBox1.Font = null;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // Selector
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(255)))));
      this.BackgroundImage = null;
      this.Controls.Add(this.groupBox1);
      this.Font = null;
      this.Name = "Selector";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
