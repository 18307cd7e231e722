/*
 * Collects a user name, a password and a service address in a fixed dialog. Each property passes
 * straight through to its text box, so a caller can prefill values before showing the form and
 * read them back after it closes. OK and Cancel set the dialog result, and Enter and Esc map to
 * them. Nothing here checks the input, so empty text comes back as an empty string.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Asks for the user name, the password and the address of the service.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LoginDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox tbUserName;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tbPassword;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox tbServiceURL;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public LoginDialog()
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
      this.tbUserName = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.tbPassword = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.tbServiceURL = new System.Windows.Forms.TextBox();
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
      this.label1.Text = "&User name:";
      // 
      // tbUserName
      // 
      this.tbUserName.Location = new System.Drawing.Point(100, 10);
      this.tbUserName.Name = "tbUserName";
      this.tbUserName.Size = new System.Drawing.Size(220, 20);
      this.tbUserName.TabIndex = 0;
      this.tbUserName.Text = "";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 40);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(90, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "&Password:";
      // 
      // tbPassword
      // 
      this.tbPassword.Location = new System.Drawing.Point(100, 38);
      this.tbPassword.Name = "tbPassword";
      this.tbPassword.Size = new System.Drawing.Size(220, 20);
      this.tbPassword.TabIndex = 1;
      this.tbPassword.Text = "";
      this.tbPassword.PasswordChar = '*';
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 68);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(90, 16);
      this.label3.TabIndex = 0;
      this.label3.Text = "&Service URL:";
      // 
      // tbServiceURL
      // 
      this.tbServiceURL.Location = new System.Drawing.Point(100, 66);
      this.tbServiceURL.Name = "tbServiceURL";
      this.tbServiceURL.Size = new System.Drawing.Size(220, 20);
      this.tbServiceURL.TabIndex = 2;
      this.tbServiceURL.Text = "";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(164, 100);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 3;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(249, 100);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // LoginDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 132);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.label1,
        this.tbUserName,
        this.label2,
        this.tbPassword,
        this.label3,
        this.tbServiceURL,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "LoginDialog";
      this.Text = "Login";
      this.ResumeLayout(false);

    }
    #endregion

    public string UserName
    {
      get
      {
        return tbUserName.Text;
      }
      set
      {
        tbUserName.Text = value;
      }
    }

    /// <summary>
    /// The text box masks the password with '*' only on screen; this getter returns the plain text
    /// as typed.
    /// </summary>
    public string Password
    {
      get
      {
        return tbPassword.Text;
      }
      set
      {
        tbPassword.Text = value;
      }
    }

    /// <summary>
    /// The text is returned as typed, with no check that it forms a valid address.
    /// </summary>
    public string ServiceURL
    {
      get
      {
        return tbServiceURL.Text;
      }
      set
      {
        tbServiceURL.Text = value;
      }
    }
  }
}
