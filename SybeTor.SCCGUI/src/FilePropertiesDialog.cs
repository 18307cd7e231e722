/*
 * A modal form that shows one entry's local path, version, date, label, last action, state and
 * comment, and lets the user tick or clear its deleted mark. The constructor fills everything in
 * once from the entry. The form changes neither the entry nor anything else, and the caller learns
 * the chosen mark only through IsDeleted after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Shows the properties of a file; the user may mark it deleted or not.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class FilePropertiesDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblLocalPath;
    private System.Windows.Forms.GroupBox gbxVersionInfo;
    private System.Windows.Forms.Label lblVersion;
    private System.Windows.Forms.Label lblLabel;
    private System.Windows.Forms.Label lblAction;
    private System.Windows.Forms.Label lblState;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.TextBox lblComment;
    private System.Windows.Forms.CheckBox cbDeleted;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public FilePropertiesDialog(Entry entry)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      Text = entry.Path;

      lblLocalPath.Text = entry.LocalPath;
      lblComment.Text = entry.Comment;
      // The designer text holds the format placeholders, as in ProjectPropertiesDialog.
      lblVersion.Text = String.Format(lblVersion.Text,
        entry.Version,
        DateTime.FromFileTime(entry.ServerTimestamp).ToString("G"));
      // Each format call consumes its placeholder, so these labels can be filled only once per
      // form. The version date above reads ServerTimestamp as a Windows file time and shows it in
      // local time in the culture's general format.
      lblLabel.Text = String.Format(lblLabel.Text, entry.Label);
      lblAction.Text = String.Format(lblAction.Text, entry.Action);

      // A text file that is shared and pinned reads "text file, shared, pinned"; each set flag
      // adds its part in this fixed order.
      string state = entry.IsBinary ? "binary file" : "text file";
      if (entry.IsCheckedout)
        state += ", checked out by " + String.Join(", ", entry.CheckedBy);
      if (entry.IsShared)
        state += ", shared";
      if (entry.IsPinned)
        state += ", pinned";
      lblState.Text = String.Format(lblState.Text, state);

      // The box starts at the entry's current mark, so IsDeleted equals entry.IsDeleted unless the
      // user changes it.
      cbDeleted.Checked = entry.IsDeleted;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.lblLocalPath = new System.Windows.Forms.Label();
      this.gbxVersionInfo = new System.Windows.Forms.GroupBox();
      this.lblVersion = new System.Windows.Forms.Label();
      this.lblLabel = new System.Windows.Forms.Label();
      this.lblAction = new System.Windows.Forms.Label();
      this.lblState = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.lblComment = new System.Windows.Forms.TextBox();
      this.cbDeleted = new System.Windows.Forms.CheckBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.gbxVersionInfo.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 15);
      this.label1.TabIndex = 0;
      this.label1.Text = "Local path:";
      // 
      // lblLocalPath
      // 
      this.lblLocalPath.Location = new System.Drawing.Point(70, 9);
      this.lblLocalPath.Name = "lblLocalPath";
      this.lblLocalPath.Size = new System.Drawing.Size(306, 32);
      this.lblLocalPath.TabIndex = 1;
      this.lblLocalPath.Text = "";
      // 
      // gbxVersionInfo
      // 
      this.gbxVersionInfo.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.lblVersion,
        this.lblLabel,
        this.lblAction,
        this.lblState,
        this.label9,
        this.lblComment});
      this.gbxVersionInfo.Location = new System.Drawing.Point(8, 45);
      this.gbxVersionInfo.Name = "gbxVersionInfo";
      this.gbxVersionInfo.Size = new System.Drawing.Size(367, 190);
      this.gbxVersionInfo.TabIndex = 2;
      this.gbxVersionInfo.Text = " Version info: ";
      this.gbxVersionInfo.TabStop = false;
      // 
      // lblVersion
      // 
      this.lblVersion.Location = new System.Drawing.Point(8, 17);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size(352, 16);
      this.lblVersion.TabIndex = 0;
      this.lblVersion.Text = "Version: {0}  Date: {1}";
      // 
      // lblLabel
      // 
      this.lblLabel.Location = new System.Drawing.Point(8, 37);
      this.lblLabel.Name = "lblLabel";
      this.lblLabel.Size = new System.Drawing.Size(352, 16);
      this.lblLabel.TabIndex = 0;
      this.lblLabel.Text = "Label: {0}";
      // 
      // lblAction
      // 
      this.lblAction.Location = new System.Drawing.Point(8, 57);
      this.lblAction.Name = "lblAction";
      this.lblAction.Size = new System.Drawing.Size(352, 16);
      this.lblAction.TabIndex = 0;
      this.lblAction.Text = "Action: {0}";
      // 
      // lblState
      // 
      this.lblState.Location = new System.Drawing.Point(8, 77);
      this.lblState.Name = "lblState";
      this.lblState.Size = new System.Drawing.Size(352, 16);
      this.lblState.TabIndex = 0;
      this.lblState.Text = "State: {0}";
      // 
      // label9
      // 
      this.label9.Location = new System.Drawing.Point(8, 99);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(56, 18);
      this.label9.TabIndex = 0;
      this.label9.Text = "Comment:";
      // 
      // lblComment
      // 
      this.lblComment.Location = new System.Drawing.Point(64, 99);
      this.lblComment.Name = "lblComment";
      this.lblComment.Size = new System.Drawing.Size(296, 80);
      this.lblComment.TabIndex = 0;
      this.lblComment.Text = "";
      this.lblComment.Multiline = true;
      this.lblComment.ReadOnly = true;
      this.lblComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      // 
      // cbDeleted
      // 
      this.cbDeleted.Location = new System.Drawing.Point(8, 240);
      this.cbDeleted.Name = "cbDeleted";
      this.cbDeleted.Size = new System.Drawing.Size(258, 24);
      this.cbDeleted.TabIndex = 3;
      this.cbDeleted.Text = "This file is deleted";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(212, 270);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 4;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(297, 270);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 5;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // FilePropertiesDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(382, 302);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.lblLocalPath,
        this.gbxVersionInfo,
        this.cbDeleted,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "FilePropertiesDialog";
      this.Text = "";
      this.gbxVersionInfo.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    public bool IsDeleted
    {
      get
      {
        return cbDeleted.Checked;
      }
    }
  }
}
