/*
 * Asks for the name of a new project to create under the path passed to the constructor, which is
 * shown above the name box. After the dialog closes with OK or Cancel, ProjectName returns the
 * typed name unchanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.RepositoryExplorer
{
  /// <summary>
  /// Asks for the name of a new project.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class NewProjectDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label lblLocalPath;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tbProjectName;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public NewProjectDialog(string localPath)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // This is set after InitializeComponent, which initialises the label to an empty string.
      lblLocalPath.Text = localPath;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Managed components are released only when disposing is true.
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
      this.tbProjectName = new System.Windows.Forms.TextBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(300, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Create a project in:";
      // 
      // lblLocalPath
      // 
      this.lblLocalPath.Location = new System.Drawing.Point(8, 30);
      this.lblLocalPath.Name = "lblLocalPath";
      this.lblLocalPath.Size = new System.Drawing.Size(310, 30);
      this.lblLocalPath.TabIndex = 0;
      this.lblLocalPath.Text = "";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 66);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(90, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "Project &name:";
      // 
      // tbProjectName
      // 
      this.tbProjectName.Location = new System.Drawing.Point(100, 64);
      this.tbProjectName.Name = "tbProjectName";
      this.tbProjectName.Size = new System.Drawing.Size(220, 20);
      this.tbProjectName.TabIndex = 0;
      this.tbProjectName.Text = "";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 96);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 96);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // NewProjectDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 128);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.lblLocalPath,
        this.label2,
        this.tbProjectName,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "NewProjectDialog";
      this.Text = "New project";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Returns only the name, not combined with the path shown above it.
    /// </summary>
    public string ProjectName
    {
      get
      {
        return tbProjectName.Text;
      }
    }
  }
}
