/*
 * Asks for the name of a label to create, with OK and Cancel bound to Enter and Escape. The typed
 * text comes back through LabelName after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.RepositoryExplorer
{
  /// <summary>
  /// Asks for the name of a label.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LabelNameDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox tbLabelName;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public LabelNameDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The designer components are released only on an explicit Dispose, never from the finalizer
      // path.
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
      this.tbLabelName = new System.Windows.Forms.TextBox();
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
      this.label1.Text = "&Label:";
      // 
      // tbLabelName
      // 
      this.tbLabelName.Location = new System.Drawing.Point(100, 10);
      this.tbLabelName.Name = "tbLabelName";
      this.tbLabelName.Size = new System.Drawing.Size(220, 20);
      this.tbLabelName.TabIndex = 0;
      this.tbLabelName.Text = "";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 44);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 44);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // LabelNameDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 76);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.tbLabelName,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "LabelNameDialog";
      this.Text = "Create label";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Returns the text box's text as typed, empty when nothing was entered. No trimming or
    /// validation is done here.
    /// </summary>
    public string LabelName
    {
      get
      {
        return tbLabelName.Text;
      }
    }
  }
}
