/*
 * Shows a fixed-size About box with the program name, its version and a one-line description,
 * closed by a single OK button. The constructor lays out the controls first and then fills the
 * version label's {0} placeholder with the assembly version.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.RepositoryExplorer
{
  /// <summary>
  /// Names the program and its version.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label lblProduct;
    private System.Windows.Forms.Label lblVersion;
    private System.Windows.Forms.Label lblDescription;
    /// <summary>
    /// This button is both AcceptButton and CancelButton, so Enter and Escape both close the box
    /// with DialogResult.OK.
    /// </summary>
    private System.Windows.Forms.Button buttonOK;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public AboutDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      lblVersion.Text = String.Format(lblVersion.Text, GetType().Assembly.GetName().Version);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The designer components are released only when Dispose() is called. A finalizer call
      // (disposing false) leaves managed objects alone.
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
      this.lblProduct = new System.Windows.Forms.Label();
      this.lblVersion = new System.Windows.Forms.Label();
      this.lblDescription = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblProduct
      // 
      this.lblProduct.Location = new System.Drawing.Point(8, 12);
      this.lblProduct.Name = "lblProduct";
      this.lblProduct.Size = new System.Drawing.Size(300, 16);
      this.lblProduct.TabIndex = 0;
      this.lblProduct.Text = "SybeTor Repository Explorer";
      // 
      // lblVersion
      // 
      this.lblVersion.Location = new System.Drawing.Point(8, 34);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size(300, 16);
      this.lblVersion.TabIndex = 0;
      this.lblVersion.Text = "Version {0}";
      // 
      // lblDescription
      // 
      this.lblDescription.Location = new System.Drawing.Point(8, 56);
      this.lblDescription.Name = "lblDescription";
      this.lblDescription.Size = new System.Drawing.Size(300, 32);
      this.lblDescription.TabIndex = 0;
      this.lblDescription.Text = "Browses and changes a source-control repository reached over its web service.";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(233, 96);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 0;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // AboutDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonOK;
      this.ClientSize = new System.Drawing.Size(316, 128);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.lblProduct,
        this.lblVersion,
        this.lblDescription,
        this.buttonOK});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "AboutDialog";
      this.Text = "About";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
