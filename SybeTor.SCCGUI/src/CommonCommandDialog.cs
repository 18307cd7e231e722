/*
 * A modal form that collects a comment and three options for a command. The constructor sets the
 * caption and takes the starting check states from the loaded settings. The OK and Cancel buttons
 * close the form with their DialogResult, also on Enter and Escape, and the caller reads the
 * choices through the read-only properties once ShowDialog has returned.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Asks for the comment and the options of a command.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class CommonCommandDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox tbComments;
    private System.Windows.Forms.CheckBox cbReadOnly;
    private System.Windows.Forms.CheckBox cbCurrentTime;
    private System.Windows.Forms.CheckBox cbRecursive;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The title becomes the caption and must be set after InitializeComponent, which leaves the
    /// caption empty and would otherwise overwrite it.
    /// </summary>
    public CommonCommandDialog(string title)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      Text = title;

      // The options start from the settings.
      Config config = Config.Load();
      // Only the starting states come from the settings; nothing here writes the user's changes
      // back.
      cbReadOnly.Checked = config.LocalFiles.UseReadOnly;
      cbCurrentTime.Checked = config.LocalFiles.SetCurrentTime;
      cbRecursive.Checked = config.SourceControl.AlwaysRecursiveOnProject;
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
      this.tbComments = new System.Windows.Forms.TextBox();
      this.cbReadOnly = new System.Windows.Forms.CheckBox();
      this.cbCurrentTime = new System.Windows.Forms.CheckBox();
      this.cbRecursive = new System.Windows.Forms.CheckBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(300, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "&Comment:";
      // 
      // tbComments
      // 
      this.tbComments.Location = new System.Drawing.Point(8, 26);
      this.tbComments.Name = "tbComments";
      this.tbComments.Size = new System.Drawing.Size(312, 80);
      this.tbComments.TabIndex = 0;
      this.tbComments.Text = "";
      this.tbComments.Multiline = true;
      this.tbComments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      // 
      // cbReadOnly
      // 
      this.cbReadOnly.Location = new System.Drawing.Point(8, 112);
      this.cbReadOnly.Name = "cbReadOnly";
      this.cbReadOnly.Size = new System.Drawing.Size(300, 20);
      this.cbReadOnly.TabIndex = 1;
      this.cbReadOnly.Text = "Make local copies &read-only";
      // 
      // cbCurrentTime
      // 
      this.cbCurrentTime.Location = new System.Drawing.Point(8, 134);
      this.cbCurrentTime.Name = "cbCurrentTime";
      this.cbCurrentTime.Size = new System.Drawing.Size(300, 20);
      this.cbCurrentTime.TabIndex = 2;
      this.cbCurrentTime.Text = "Set the &current time on local copies";
      // 
      // cbRecursive
      // 
      this.cbRecursive.Location = new System.Drawing.Point(8, 156);
      this.cbRecursive.Name = "cbRecursive";
      this.cbRecursive.Size = new System.Drawing.Size(300, 20);
      this.cbRecursive.TabIndex = 3;
      this.cbRecursive.Text = "Re&cursive";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 188);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 4;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 188);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 5;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // CommonCommandDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 220);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.tbComments,
        this.cbReadOnly,
        this.cbCurrentTime,
        this.cbRecursive,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "CommonCommandDialog";
      this.Text = "";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The comment as typed, which may be empty or span several lines, since the box is multiline.
    /// </summary>
    public string Comments
    {
      get
      {
        return tbComments.Text;
      }
    }

    public bool UseReadOnly
    {
      get
      {
        return cbReadOnly.Checked;
      }
    }

    public bool UseCurrentTime
    {
      get
      {
        return cbCurrentTime.Checked;
      }
    }

    public bool Recursive
    {
      get
      {
        return cbRecursive.Checked;
      }
    }
  }
}
