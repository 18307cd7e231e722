/*
 * A modal form that asks for the local folder to get files into and for the same three options as
 * CommonCommandDialog. The constructor fills in the given folder and takes the starting check
 * states from the settings. The browse button lets the user pick a folder instead of typing it,
 * and the caller reads the folder and options through the read-only properties after ShowDialog
 * returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Asks where and how to get files from the repository.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class GetDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox tbLocalPath;
    private System.Windows.Forms.Button buttonBrowse;
    private System.Windows.Forms.CheckBox cbReadOnly;
    private System.Windows.Forms.CheckBox cbCurrentTime;
    private System.Windows.Forms.CheckBox cbRecursive;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public GetDialog(string localPath)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // The given path is only the starting text; the user may edit it freely.
      tbLocalPath.Text = localPath;

      // The options start from the settings.
      Config config = Config.Load();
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
      this.tbLocalPath = new System.Windows.Forms.TextBox();
      this.buttonBrowse = new System.Windows.Forms.Button();
      this.cbReadOnly = new System.Windows.Forms.CheckBox();
      this.cbCurrentTime = new System.Windows.Forms.CheckBox();
      this.cbRecursive = new System.Windows.Forms.CheckBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(90, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Get into &folder:";
      // 
      // tbLocalPath
      // 
      this.tbLocalPath.Location = new System.Drawing.Point(100, 10);
      this.tbLocalPath.Name = "tbLocalPath";
      this.tbLocalPath.Size = new System.Drawing.Size(190, 20);
      this.tbLocalPath.TabIndex = 0;
      this.tbLocalPath.Text = "";
      // 
      // buttonBrowse
      // 
      this.buttonBrowse.Location = new System.Drawing.Point(294, 9);
      this.buttonBrowse.Name = "buttonBrowse";
      this.buttonBrowse.Size = new System.Drawing.Size(26, 22);
      this.buttonBrowse.TabIndex = 1;
      this.buttonBrowse.Text = "...";
      this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
      // 
      // cbReadOnly
      // 
      this.cbReadOnly.Location = new System.Drawing.Point(8, 40);
      this.cbReadOnly.Name = "cbReadOnly";
      this.cbReadOnly.Size = new System.Drawing.Size(300, 20);
      this.cbReadOnly.TabIndex = 2;
      this.cbReadOnly.Text = "Make local copies &read-only";
      // 
      // cbCurrentTime
      // 
      this.cbCurrentTime.Location = new System.Drawing.Point(8, 62);
      this.cbCurrentTime.Name = "cbCurrentTime";
      this.cbCurrentTime.Size = new System.Drawing.Size(300, 20);
      this.cbCurrentTime.TabIndex = 3;
      this.cbCurrentTime.Text = "Set the &current time on local copies";
      // 
      // cbRecursive
      // 
      this.cbRecursive.Location = new System.Drawing.Point(8, 84);
      this.cbRecursive.Name = "cbRecursive";
      this.cbRecursive.Size = new System.Drawing.Size(300, 20);
      this.cbRecursive.TabIndex = 4;
      this.cbRecursive.Text = "Re&cursive";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 116);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 5;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 116);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 6;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // GetDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 148);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.tbLocalPath,
        this.buttonBrowse,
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
      this.Name = "GetDialog";
      this.Text = "Get";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The folder browser opens at the path currently in the box, and only an OK answer replaces
    /// it, so cancelling keeps whatever was typed.
    /// </summary>
    private void buttonBrowse_Click(object sender, System.EventArgs e)
    {
      FolderBrowserDialog dialog = new FolderBrowserDialog();

      dialog.SelectedPath = tbLocalPath.Text;
      if (DialogResult.OK == dialog.ShowDialog())
        tbLocalPath.Text = dialog.SelectedPath;
    }

    /// <summary>
    /// The folder exactly as typed or picked; nothing checks that it exists or is non-empty.
    /// </summary>
    public string LocalPath
    {
      get
      {
        return tbLocalPath.Text;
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
