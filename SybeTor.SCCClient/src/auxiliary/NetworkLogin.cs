/*
 * A modal dialog that asks for network credentials for a service address and can also pick up the
 * system default proxy. The user name box starts with the current Windows account name. The
 * results are built only in the Closing handler: an OK close produces a NetworkCredential and
 * possibly a proxy, and any other close clears both.
 */
using System;
using System.Net;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;

namespace SybeTor.SCCClient.auxiliary
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class NetworkLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelSite;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkBoxUseProxy;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NetworkLogin(String serviceURI)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The Uri constructor throws on a malformed address, so the dialog is never created
			// for one.
			serviceUri = new Uri(serviceURI);
			labelSite.Text = serviceURI;
			textBoxUserName.Text = WindowsIdentity.GetCurrent().Name;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NetworkLogin));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.labelSite = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxUseProxy = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(20, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(36, 36);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(62, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please type your user name and password";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(64, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Site:";
			// 
			// labelSite
			// 
			this.labelSite.Location = new System.Drawing.Point(105, 52);
			this.labelSite.Name = "labelSite";
			this.labelSite.Size = new System.Drawing.Size(264, 16);
			this.labelSite.TabIndex = 3;
			this.labelSite.Text = "localhost";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(64, 76);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 6;
			this.label5.Text = "&User Name";
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Location = new System.Drawing.Point(136, 76);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(208, 20);
			this.textBoxUserName.TabIndex = 0;
			this.textBoxUserName.Text = "";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(136, 108);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(208, 20);
			this.textBoxPassword.TabIndex = 1;
			this.textBoxPassword.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(64, 108);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "&Password";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(304, 172);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(208, 172);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 7;
			this.buttonOK.Text = "OK";
			// 
			// checkBoxUseProxy
			// 
			this.checkBoxUseProxy.Location = new System.Drawing.Point(64, 140);
			this.checkBoxUseProxy.Name = "checkBoxUseProxy";
			this.checkBoxUseProxy.Size = new System.Drawing.Size(312, 20);
			this.checkBoxUseProxy.TabIndex = 3;
			this.checkBoxUseProxy.Text = "Use the Internet Explorer nondynamic proxy &settings";
			// 
			// NetworkLogin
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(396, 214);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.textBoxUserName);
			this.Controls.Add(this.checkBoxUseProxy);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.labelSite);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkLogin";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Enter Network Password";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.NetworkLogin_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		private void NetworkLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				String[] nt = textBoxUserName.Text.Split('\\');
				String password = textBoxPassword.Text;
				String name = "";
				String domain = null;
				switch (nt.Length)
				{
				case 0:
					break;
				case 1:
					name = nt[0];
					break;
				default:
					domain = nt[0];
					name = nt[1];
					break;
				}
				credentials = domain == null ?
					new NetworkCredential(name, password) :
					new NetworkCredential(name, password, domain);
				
				if (checkBoxUseProxy.Checked)
				{
					// A default proxy with no address counts as no proxy, so UseProxy then returns
					// false.
					proxy = WebProxy.GetDefaultProxy();
					if (proxy.Address == null) proxy = null;
				}
			}
			else
			{
				credentials = null;
				proxy = null;
			}
		}

		public NetworkCredential Credentials
		{
			get
			{
				return credentials;
			}
		}

		public bool UseProxy
		{
			get
			{
				return proxy != null;
			}
		}

		public WebProxy Proxy
		{
			get
			{
				return proxy;
			}
		}

		Uri serviceUri;
		NetworkCredential credentials;
		WebProxy proxy;
	}
}
