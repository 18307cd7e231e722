/*
 * Asks whether to delete the selected items, with two options that both start unchecked: destroy
 * permanently, and delete the local copies too. After the dialog closes with OK (Enter) or Cancel
 * (Escape), Permanently and DeleteLocally report the check boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.RepositoryExplorer
{
  /// <summary>
  /// Asks how to delete items.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DeleteDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox cbPermanently;
    private System.Windows.Forms.CheckBox cbDeleteLocally;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public DeleteDialog()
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
      // Only an explicit Dispose releases the designer components. A finalizer pass skips managed
      // objects.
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
      this.cbPermanently = new System.Windows.Forms.CheckBox();
      this.cbDeleteLocally = new System.Windows.Forms.CheckBox();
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
      this.label1.Text = "Delete the selected items from the repository?";
      // 
      // cbPermanently
      // 
      this.cbPermanently.Location = new System.Drawing.Point(8, 34);
      this.cbPermanently.Name = "cbPermanently";
      this.cbPermanently.Size = new System.Drawing.Size(300, 20);
      this.cbPermanently.TabIndex = 0;
      this.cbPermanently.Text = "Destroy &permanently (cannot be recovered)";
      // 
      // cbDeleteLocally
      // 
      this.cbDeleteLocally.Location = new System.Drawing.Point(8, 56);
      this.cbDeleteLocally.Name = "cbDeleteLocally";
      this.cbDeleteLocally.Size = new System.Drawing.Size(300, 20);
      this.cbDeleteLocally.TabIndex = 1;
      this.cbDeleteLocally.Text = "Delete the &local copies too";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(152, 88);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(237, 88);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 3;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // DeleteDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(318, 120);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.cbPermanently,
        this.cbDeleteLocally,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "DeleteDialog";
      this.Text = "Delete";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// This is read from the check box on each call, not stored. It reports the box's state
    /// regardless of which button closed the dialog.
    /// </summary>
    public bool Permanently
    {
      get
      {
        return cbPermanently.Checked;
      }
    }

    public bool DeleteLocally
    {
      get
      {
        return cbDeleteLocally.Checked;
      }
    }
  }
}
