/*
 * Shows the properties of a repository project entry: its path, version details and
 * cloaked/deleted flags, plus a count of the files and subprojects under it. The constructor fills
 * the fixed fields from the entry, then starts the list command on a thread-pool thread through a
 * delegate's BeginInvoke. GetResults receives the result and moves itself onto the UI thread. It
 * then tallies the listed entries into the two content labels. After the dialog closes, callers
 * read the two checkbox states through IsCloaked and IsDeleted.
 */
namespace SybeTor.SCCGUI
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Text;
	using System.Runtime.InteropServices;

  using SybeTor.SCCClient;

  [ComVisible(false)]
  public class ProjectPropertiesDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox cbCloakedProject;
    private System.Windows.Forms.Label lblVersion;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.GroupBox gbxContent;
    /// <summary>
    /// Both content labels keep their "Collecting..." designer text until GetResults replaces it;
    /// if the list fails, only the files label shows the error and the folders label keeps that
    /// text.
    /// </summary>
    private System.Windows.Forms.Label lblFoldersInfo;
    private System.Windows.Forms.Label lblFilesInfo;
    private System.Windows.Forms.GroupBox gbxVersionInfo;
    private System.Windows.Forms.CheckBox cbDeleted;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Label lblLocalPath;
    private System.Windows.Forms.Label lblLabel;
    /// <summary>
    /// A read-only multiline text box with a vertical scroll bar, so a long comment can be scrolled
    /// instead of cut off.
    /// </summary>
    private System.Windows.Forms.TextBox lblComment;
    private System.Windows.Forms.Label lblAction;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Fills the version fields at once, then lists files, folders and deleted entries
    /// asynchronously so the dialog opens before counting ends.
    /// </summary>
    public ProjectPropertiesDialog(ServiceProvider service, Entry entry)
    {
      InitializeComponent();
      
      Text = entry.Path;

      lblLocalPath.Text = entry.LocalPath;
      lblComment.Text = entry.Comment;
      // The designer text holds the format placeholders, so each label can be formatted only once;
      // a second pass would find no {0} left.
      lblVersion.Text = String.Format(lblVersion.Text, 
        entry.Version,
        DateTime.FromFileTime(entry.ServerTimestamp)
        .ToString("G"));
      lblLabel.Text = String.Format(lblLabel.Text, entry.Label);
      lblAction.Text = String.Format(lblAction.Text, entry.Action);

      cbCloakedProject.Checked = entry.IsCloaked;
      cbDeleted.Checked = entry.IsDeleted;
      
      AsyncCallback callback = new AsyncCallback(GetResults);

      Command list = new SybeTor.SCCClient.List(service);
      CommandExecuteCallback execute = new CommandExecuteCallback(list.Execute);

      // The delegate is passed as the async state so GetResults can call EndInvoke on the same
      // instance. GetResults is posted to this window, so it must exist before the list runs.
      CreateHandle();
      // The filter asks for files, folders and deleted entries among others, so that the deleted
      // counts in GetResults can be nonzero.
      execute.BeginInvoke(entry, CommandOptions.Quiet, 
        new object[] 
        {
          SybeTor.SCCClient.localhost.FilterOptions.FILE
          | SybeTor.SCCClient.localhost.FilterOptions.FOLDER
          | SybeTor.SCCClient.localhost.FilterOptions.DELETED
          | SybeTor.SCCClient.localhost.FilterOptions.BINARY
          | SybeTor.SCCClient.localhost.FilterOptions.SHARED
          | SybeTor.SCCClient.localhost.FilterOptions.CHECKED
        },
        callback,
        execute);
    }

    private void GetResults(IAsyncResult ar)
    {
      // Called on a thread-pool thread, and posted from there to the UI thread that owns the
      // labels. EndInvoke rethrows any exception from the list command here; it is shown in place
      // of the counts.
      if( InvokeRequired )
      {
        // The same method is queued with the same IAsyncResult; on the UI thread InvokeRequired is
        // false, so the second pass reaches EndInvoke.
        BeginInvoke(new AsyncCallback(GetResults), new object[] {ar});
        return;
      }

      ArrayList files;

      try
      {
        files = ((CommandExecuteCallback)ar.AsyncState).EndInvoke(ar);
      }
      catch( Exception e )
      {
        lblFilesInfo.Text = e.Message;
        return;
      }
                
      Entry entry = (Entry)files[0];

      int n_files = 0,
      n_projects = 0,
      n_files_del = 0,
      n_projects_del = 0;
      // A long total keeps byte sums above the int range from wrapping.
      long length = 0;

      // Index 0 holds the listed project itself, so counting starts at 1; a result with only that
      // entry reports zero files and zero subprojects.
      for(int i = 1, n = files.Count; i < n; i++ )
      {
        entry = (Entry)files[i];
        // Any entry that is not a file is counted as a subproject. For example, a list of
        // [project, a.txt of 100 bytes existing, b.txt deleted, folder sub] shows "100 bytes in 1
        // files + 1 files deleted" and "1 subprojects".
        if( entry.IsFile )
          if( entry.IsDeleted )
            n_files_del++;
          else
          {
            n_files++;
            if( entry.Exists )
            {
              // Only non-deleted files that exist are cast and summed, so the byte total covers
              // just those.
              FileInfo file = (FileInfo)entry;
              length += file.Length;
            }
          }
        else
          if( entry.IsDeleted )
          n_projects_del++;
        else
          n_projects++;
      }

      StringBuilder status = new StringBuilder();

      // A zero byte total shows only the file count, e.g. "3 files" rather than "0 bytes in 3
      // files".
      if( length != 0 )
        status.AppendFormat("{0} bytes in {1} files", length, n_files);
      else
        status.AppendFormat("{0} files", n_files);

      if( n_files_del != 0 )
        status.AppendFormat(" + {0} files deleted", n_files_del);

      lblFilesInfo.Text = status.ToString();

      // The builder is emptied and reused for the folders line.
      status.Remove(0, status.Length);
      status.AppendFormat("{0} subprojects", n_projects);

      if( n_projects_del != 0 )
        status.AppendFormat(" + {0} subprojects deleted", n_projects_del);

      lblFoldersInfo.Text = status.ToString();
    }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose call releases the designer container; base.Dispose then
			// tears down the form and its child controls.
			if( disposing )
			{
				if (components != null) 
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
      this.cbCloakedProject = new System.Windows.Forms.CheckBox();
      this.gbxContent = new System.Windows.Forms.GroupBox();
      this.lblFilesInfo = new System.Windows.Forms.Label();
      this.lblFoldersInfo = new System.Windows.Forms.Label();
      this.gbxVersionInfo = new System.Windows.Forms.GroupBox();
      this.lblComment = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.lblLabel = new System.Windows.Forms.Label();
      this.lblVersion = new System.Windows.Forms.Label();
      this.cbDeleted = new System.Windows.Forms.CheckBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.lblAction = new System.Windows.Forms.Label();
      this.gbxContent.SuspendLayout();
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
      this.lblLocalPath.Size = new System.Drawing.Size(306, 44);
      this.lblLocalPath.TabIndex = 1;
      // 
      // cbCloakedProject
      // 
      this.cbCloakedProject.Location = new System.Drawing.Point(8, 80);
      this.cbCloakedProject.Name = "cbCloakedProject";
      this.cbCloakedProject.Size = new System.Drawing.Size(258, 28);
      this.cbCloakedProject.TabIndex = 2;
      this.cbCloakedProject.Text = "This project is cloaked for me";
      // 
      // gbxContent
      // 
      this.gbxContent.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                              this.lblFilesInfo,
                                                                              this.lblFoldersInfo});
      this.gbxContent.Location = new System.Drawing.Point(8, 108);
      this.gbxContent.Name = "gbxContent";
      this.gbxContent.Size = new System.Drawing.Size(367, 60);
      this.gbxContent.TabIndex = 3;
      this.gbxContent.TabStop = false;
      this.gbxContent.Text = " Content: ";
      // 
      // lblFilesInfo
      // 
      this.lblFilesInfo.Location = new System.Drawing.Point(8, 35);
      this.lblFilesInfo.Name = "lblFilesInfo";
      this.lblFilesInfo.Size = new System.Drawing.Size(352, 18);
      this.lblFilesInfo.TabIndex = 5;
      this.lblFilesInfo.Text = "Collecting information about files in the progress...";
      // 
      // lblFoldersInfo
      // 
      this.lblFoldersInfo.Location = new System.Drawing.Point(8, 17);
      this.lblFoldersInfo.Name = "lblFoldersInfo";
      this.lblFoldersInfo.Size = new System.Drawing.Size(352, 16);
      this.lblFoldersInfo.TabIndex = 4;
      this.lblFoldersInfo.Text = "Collecting information about folders in the progress...";
      // 
      // gbxVersionInfo
      // 
      this.gbxVersionInfo.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.lblAction,
                                                                                 this.lblComment,
                                                                                 this.label9,
                                                                                 this.lblLabel,
                                                                                 this.lblVersion});
      this.gbxVersionInfo.Location = new System.Drawing.Point(8, 168);
      this.gbxVersionInfo.Name = "gbxVersionInfo";
      this.gbxVersionInfo.Size = new System.Drawing.Size(367, 184);
      this.gbxVersionInfo.TabIndex = 4;
      this.gbxVersionInfo.TabStop = false;
      this.gbxVersionInfo.Text = " Version info: ";
      // 
      // lblComment
      // 
      this.lblComment.Location = new System.Drawing.Point(64, 95);
      this.lblComment.Multiline = true;
      this.lblComment.Name = "lblComment";
      this.lblComment.ReadOnly = true;
      this.lblComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.lblComment.Size = new System.Drawing.Size(296, 80);
      this.lblComment.TabIndex = 9;
      this.lblComment.Text = "";
      // 
      // label9
      // 
      this.label9.Location = new System.Drawing.Point(8, 95);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(56, 18);
      this.label9.TabIndex = 8;
      this.label9.Text = "Comment:";
      // 
      // lblLabel
      // 
      this.lblLabel.Location = new System.Drawing.Point(8, 41);
      this.lblLabel.Name = "lblLabel";
      this.lblLabel.Size = new System.Drawing.Size(352, 16);
      this.lblLabel.TabIndex = 7;
      this.lblLabel.Text = "Label: {0}";
      // 
      // lblVersion
      // 
      this.lblVersion.Location = new System.Drawing.Point(8, 17);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size(352, 16);
      this.lblVersion.TabIndex = 4;
      this.lblVersion.Text = "Version: {0}  Date: {1}";
      // 
      // cbDeleted
      // 
      this.cbDeleted.Location = new System.Drawing.Point(8, 55);
      this.cbDeleted.Name = "cbDeleted";
      this.cbDeleted.Size = new System.Drawing.Size(258, 26);
      this.cbDeleted.TabIndex = 5;
      this.cbDeleted.Text = "This project is deleted";
      this.cbDeleted.CheckedChanged += new System.EventHandler(this.cbDeleted_CheckedChanged);
      // 
      // button1
      // 
      this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button1.Location = new System.Drawing.Point(196, 359);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(81, 26);
      this.button1.TabIndex = 6;
      this.button1.Text = "OK";
      // 
      // button2
      // 
      this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button2.Location = new System.Drawing.Point(292, 359);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(81, 26);
      this.button2.TabIndex = 7;
      this.button2.Text = "Cancel";
      // 
      // lblAction
      // 
      this.lblAction.Location = new System.Drawing.Point(8, 68);
      this.lblAction.Name = "lblAction";
      this.lblAction.Size = new System.Drawing.Size(352, 16);
      this.lblAction.TabIndex = 10;
      this.lblAction.Text = "Action: {0}";
      // 
      // ProjectPropertiesDialog
      // 
      this.AcceptButton = this.button1;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.button2;
      this.ClientSize = new System.Drawing.Size(382, 390);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                   this.button2,
                                                                   this.button1,
                                                                   this.cbDeleted,
                                                                   this.gbxVersionInfo,
                                                                   this.gbxContent,
                                                                   this.cbCloakedProject,
                                                                   this.lblLocalPath,
                                                                   this.label1});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ProjectPropertiesDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.gbxContent.ResumeLayout(false);
      this.gbxVersionInfo.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

    private void cbDeleted_CheckedChanged(object sender, System.EventArgs e)
    {}

    /// <summary>
    /// Reflects the checkbox as the user left it, which can differ from the entry's IsCloaked that
    /// the constructor loaded.
    /// </summary>
    public bool IsCloaked
    {
      get 
      {
        return cbCloakedProject.Checked;
      }
    }

    public bool IsDeleted 
    {
      get 
      {
        return cbDeleted.Checked;
      }
    }

  }
}
