/*
 * Asks for the label whose version is got into a local path, and whether the local copies are made
 * read-only and given the current time. The constructor shows the path and presets both options
 * from the saved settings. The caller then reads LabelName, UseReadOnly and UseCurrentTime. The
 * dialog itself saves nothing back to the settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.RepositoryExplorer
{
  /// <summary>
  /// Asks for the label of the version to get, and how to get it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class GetLabelDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblLocalPath;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tbLabelName;
    private System.Windows.Forms.CheckBox cbReadOnly;
    private System.Windows.Forms.CheckBox cbCurrentTime;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public GetLabelDialog(string localPath)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // The path is shown as given, with no check that it exists. Its label is 250 by 30 pixels,
      // which leaves room for a long path on two lines.
      lblLocalPath.Text = localPath;

      // The options start from the settings.
      Config config = Config.Load();
      // Config.Load reads the settings file on each call, or falls back to the defaults when there
      // is none.
      cbReadOnly.Checked = config.LocalFiles.UseReadOnly;
      cbCurrentTime.Checked = config.LocalFiles.SetCurrentTime;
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
      this.label2 = new System.Windows.Forms.Label();
      this.tbLabelName = new System.Windows.Forms.TextBox();
      this.cbReadOnly = new System.Windows.Forms.CheckBox();
      this.cbCurrentTime = new System.Windows.Forms.CheckBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(60, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Get into:";
      // 
      // lblLocalPath
      // 
      this.lblLocalPath.Location = new System.Drawing.Point(70, 12);
      this.lblLocalPath.Name = "lblLocalPath";
      this.lblLocalPath.Size = new System.Drawing.Size(250, 30);
      this.lblLocalPath.TabIndex = 0;
      this.lblLocalPath.Text = "";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 48);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(90, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "&Label:";
      // 
      // tbLabelName
      // 
      this.tbLabelName.Location = new System.Drawing.Point(100, 46);
      this.tbLabelName.Name = "tbLabelName";
      this.tbLabelName.Size = new System.Drawing.Size(220, 20);
      this.tbLabelName.TabIndex = 0;
      this.tbLabelName.Text = "";
      // 
      // cbReadOnly
      // 
      this.cbReadOnly.Location = new System.Drawing.Point(8, 76);
      this.cbReadOnly.Name = "cbReadOnly";
      this.cbReadOnly.Size = new System.Drawing.Size(300, 20);
      this.cbReadOnly.TabIndex = 1;
      this.cbReadOnly.Text = "Make local copies &read-only";
      // 
      // cbCurrentTime
      // 
      this.cbCurrentTime.Location = new System.Drawing.Point(8, 98);
      this.cbCurrentTime.Name = "cbCurrentTime";
      this.cbCurrentTime.Size = new System.Drawing.Size(300, 20);
      this.cbCurrentTime.TabIndex = 2;
      this.cbCurrentTime.Text = "Set the &current time on local copies";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 130);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 3;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 130);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // GetLabelDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 162);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.lblLocalPath,
        this.label2,
        this.tbLabelName,
        this.cbReadOnly,
        this.cbCurrentTime,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "GetLabelDialog";
      this.Text = "Get labeled version";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The text is returned as typed, which may be empty or padded with spaces. This dialog does no
    /// checking.
    /// </summary>
    public string LabelName
    {
      get
      {
        return tbLabelName.Text;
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
  }
}
