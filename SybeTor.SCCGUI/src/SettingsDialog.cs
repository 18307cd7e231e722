/*
 * Edits client settings on five tabs and writes them back to a Config object when OK is pressed.
 * The constructor copies every setting into its control. Numbers are clamped to each control's
 * range, and enum values become combo box indexes. The OK click handler reverses each mapping,
 * storing text, check states, numbers and indexes back into the same config, then calls Save.
 * Cancel never touches config, so edits made in the controls are simply dropped. The parameterless
 * constructor loads the stored settings first and then edits those.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// Edits the settings of the client and saves them on OK.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SettingsDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabConnection;
    private System.Windows.Forms.Label lblConnectionDefaultUser;
    private System.Windows.Forms.TextBox tbConnectionDefaultUser;
    private System.Windows.Forms.Label lblConnectionDefaultServiceURL;
    private System.Windows.Forms.TextBox tbConnectionDefaultServiceURL;
    private System.Windows.Forms.Label lblConnectionDefaultDatabase;
    private System.Windows.Forms.TextBox tbConnectionDefaultDatabase;
    private System.Windows.Forms.Label lblConnectionTimeout;
    /// <summary>
    /// Holds the timeout in milliseconds, limited to 1000 through 3600000, that is one second to
    /// one hour.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numConnectionTimeout;
    private System.Windows.Forms.TabPage tabLocalFiles;
    private System.Windows.Forms.Label lblLocalFilesWorkingFolder;
    private System.Windows.Forms.TextBox tbLocalFilesWorkingFolder;
    private System.Windows.Forms.CheckBox cbLocalFilesUseReadOnly;
    private System.Windows.Forms.CheckBox cbLocalFilesSetCurrentTime;
    private System.Windows.Forms.CheckBox cbLocalFilesRemoveAfterDelete;
    private System.Windows.Forms.CheckBox cbLocalFilesDeleteLocalCopies;
    private System.Windows.Forms.Label lblLocalFilesFileViewer;
    /// <summary>
    /// The item order must follow the numeric values of ExternalFileViewer, since the selected
    /// index and the enum value are cast into each other.
    /// </summary>
    private System.Windows.Forms.ComboBox cmbLocalFilesFileViewer;
    private System.Windows.Forms.Label lblLocalFilesExternalFileViewer;
    private System.Windows.Forms.TextBox tbLocalFilesExternalFileViewer;
    private System.Windows.Forms.TabPage tabSourceControl;
    private System.Windows.Forms.CheckBox cbSourceControlAlwaysRecursiveOnProject;
    private System.Windows.Forms.CheckBox cbSourceControlUseSilientCheckOut;
    private System.Windows.Forms.CheckBox cbSourceControlUseSilientCheckIn;
    private System.Windows.Forms.CheckBox cbSourceControlDoCheckOutBeforeEdit;
    private System.Windows.Forms.CheckBox cbSourceControlKeepCheckedOut;
    private System.Windows.Forms.CheckBox cbSourceControlOverwriteCheckedoutFiles;
    private System.Windows.Forms.Label lblSourceControlExternalDiffUtility;
    private System.Windows.Forms.TextBox tbSourceControlExternalDiffUtility;
    private System.Windows.Forms.Label lblSourceControlHistoryReportTemplate;
    private System.Windows.Forms.TextBox tbSourceControlHistoryReportTemplate;
    private System.Windows.Forms.TabPage tabMainForm;
    private System.Windows.Forms.CheckBox cbMainFormShowToolbar;
    private System.Windows.Forms.CheckBox cbMainFormShowStatusbar;
    private System.Windows.Forms.CheckBox cbMainFormShowLog;
    private System.Windows.Forms.CheckBox cbMainFormShowErrorDetails;
    private System.Windows.Forms.CheckBox cbMainFormRecognizePinnedItems;
    private System.Windows.Forms.CheckBox cbMainFormAutoRefreshList;
    private System.Windows.Forms.Label lblMainFormRefreshTime;
    /// <summary>
    /// Holds the refresh interval in milliseconds, limited to 1000 through 86400000, that is one
    /// second to one day.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numMainFormRefreshTime;
    private System.Windows.Forms.Label lblMainFormFetchBy;
    /// <summary>
    /// Holds the number of items fetched at a time, limited to 1 through 1000.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numMainFormFetchBy;
    private System.Windows.Forms.TabPage tabTrace;
    private System.Windows.Forms.Label lblTraceFileName;
    private System.Windows.Forms.TextBox tbTraceFileName;
    private System.Windows.Forms.Label lblTraceLevel;
    /// <summary>
    /// The items follow TraceLevel's values, Off 0 through Verbose 4, so an index maps directly to
    /// a level.
    /// </summary>
    private System.Windows.Forms.ComboBox cmbTraceLevel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Edits the settings saved for this user.
    /// </summary>
    public SettingsDialog()
      : this(Config.Load())
    {
    }

    /// <summary>
    /// Edits the given settings, which are saved on OK.
    /// </summary>
    public SettingsDialog(Config config)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // The same object is kept so that buttonOK_Click writes the edits back into it before
      // saving.
      this.config = config;

      // Controls are filled only after InitializeComponent, because before that call they are
      // still null.
      tbConnectionDefaultUser.Text = config.Connection.DefaultUser;
      tbConnectionDefaultServiceURL.Text = config.Connection.DefaultServiceURL;
      tbConnectionDefaultDatabase.Text = config.Connection.DefaultDatabase;
      // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the stored value is
      // clamped first. For example, a stored 500 becomes Min(3600000, 500) = 500, then Max(1000,
      // 500) = 1000.
      numConnectionTimeout.Value = Math.Max(numConnectionTimeout.Minimum, Math.Min(numConnectionTimeout.Maximum, config.Connection.Timeout));
      tbLocalFilesWorkingFolder.Text = config.LocalFiles.WorkingFolder;
      cbLocalFilesUseReadOnly.Checked = config.LocalFiles.UseReadOnly;
      cbLocalFilesSetCurrentTime.Checked = config.LocalFiles.SetCurrentTime;
      cbLocalFilesRemoveAfterDelete.Checked = config.LocalFiles.RemoveAfterDelete;
      cbLocalFilesDeleteLocalCopies.Checked = config.LocalFiles.DeleteLocalCopies;
      // The enum value becomes the list index directly. A value outside -1..1 makes SelectedIndex
      // throw, because the list has two items.
      cmbLocalFilesFileViewer.SelectedIndex = (int)config.LocalFiles.FileViewer;
      tbLocalFilesExternalFileViewer.Text = config.LocalFiles.ExternalFileViewer;
      cbSourceControlAlwaysRecursiveOnProject.Checked = config.SourceControl.AlwaysRecursiveOnProject;
      cbSourceControlUseSilientCheckOut.Checked = config.SourceControl.UseSilientCheckOut;
      cbSourceControlUseSilientCheckIn.Checked = config.SourceControl.UseSilientCheckIn;
      cbSourceControlDoCheckOutBeforeEdit.Checked = config.SourceControl.DoCheckOutBeforeEdit;
      cbSourceControlKeepCheckedOut.Checked = config.SourceControl.KeepCheckedOut;
      cbSourceControlOverwriteCheckedoutFiles.Checked = config.SourceControl.OverwriteCheckedoutFiles;
      tbSourceControlExternalDiffUtility.Text = config.SourceControl.ExternalDiffUtility;
      tbSourceControlHistoryReportTemplate.Text = config.SourceControl.HistoryReportTemplate;
      cbMainFormShowToolbar.Checked = config.MainForm.ShowToolbar;
      cbMainFormShowStatusbar.Checked = config.MainForm.ShowStatusbar;
      cbMainFormShowLog.Checked = config.MainForm.ShowLog;
      cbMainFormShowErrorDetails.Checked = config.MainForm.ShowErrorDetails;
      cbMainFormRecognizePinnedItems.Checked = config.MainForm.RecognizePinnedItems;
      cbMainFormAutoRefreshList.Checked = config.MainForm.AutoRefreshList;
      // This uses the same clamp as the timeout. For example, a stored 100000000 becomes
      // Min(86400000, 100000000) = 86400000.
      numMainFormRefreshTime.Value = Math.Max(numMainFormRefreshTime.Minimum, Math.Min(numMainFormRefreshTime.Maximum, config.MainForm.RefreshTime));
      // A stored 0 becomes Max(1, 0) = 1, so the dialog never shows a fetch size below one.
      numMainFormFetchBy.Value = Math.Max(numMainFormFetchBy.Minimum, Math.Min(numMainFormFetchBy.Maximum, config.MainForm.FetchBy));
      tbTraceFileName.Text = config.Trace.FileName;
      // This relies on the item order matching TraceLevel: Error, value 1, selects "Error" at
      // index 1.
      cmbTraceLevel.SelectedIndex = (int)config.Trace.Level;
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
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabConnection = new System.Windows.Forms.TabPage();
      this.lblConnectionDefaultUser = new System.Windows.Forms.Label();
      this.tbConnectionDefaultUser = new System.Windows.Forms.TextBox();
      this.lblConnectionDefaultServiceURL = new System.Windows.Forms.Label();
      this.tbConnectionDefaultServiceURL = new System.Windows.Forms.TextBox();
      this.lblConnectionDefaultDatabase = new System.Windows.Forms.Label();
      this.tbConnectionDefaultDatabase = new System.Windows.Forms.TextBox();
      this.lblConnectionTimeout = new System.Windows.Forms.Label();
      this.numConnectionTimeout = new System.Windows.Forms.NumericUpDown();
      this.tabLocalFiles = new System.Windows.Forms.TabPage();
      this.lblLocalFilesWorkingFolder = new System.Windows.Forms.Label();
      this.tbLocalFilesWorkingFolder = new System.Windows.Forms.TextBox();
      this.cbLocalFilesUseReadOnly = new System.Windows.Forms.CheckBox();
      this.cbLocalFilesSetCurrentTime = new System.Windows.Forms.CheckBox();
      this.cbLocalFilesRemoveAfterDelete = new System.Windows.Forms.CheckBox();
      this.cbLocalFilesDeleteLocalCopies = new System.Windows.Forms.CheckBox();
      this.lblLocalFilesFileViewer = new System.Windows.Forms.Label();
      this.cmbLocalFilesFileViewer = new System.Windows.Forms.ComboBox();
      this.lblLocalFilesExternalFileViewer = new System.Windows.Forms.Label();
      this.tbLocalFilesExternalFileViewer = new System.Windows.Forms.TextBox();
      this.tabSourceControl = new System.Windows.Forms.TabPage();
      this.cbSourceControlAlwaysRecursiveOnProject = new System.Windows.Forms.CheckBox();
      this.cbSourceControlUseSilientCheckOut = new System.Windows.Forms.CheckBox();
      this.cbSourceControlUseSilientCheckIn = new System.Windows.Forms.CheckBox();
      this.cbSourceControlDoCheckOutBeforeEdit = new System.Windows.Forms.CheckBox();
      this.cbSourceControlKeepCheckedOut = new System.Windows.Forms.CheckBox();
      this.cbSourceControlOverwriteCheckedoutFiles = new System.Windows.Forms.CheckBox();
      this.lblSourceControlExternalDiffUtility = new System.Windows.Forms.Label();
      this.tbSourceControlExternalDiffUtility = new System.Windows.Forms.TextBox();
      this.lblSourceControlHistoryReportTemplate = new System.Windows.Forms.Label();
      this.tbSourceControlHistoryReportTemplate = new System.Windows.Forms.TextBox();
      this.tabMainForm = new System.Windows.Forms.TabPage();
      this.cbMainFormShowToolbar = new System.Windows.Forms.CheckBox();
      this.cbMainFormShowStatusbar = new System.Windows.Forms.CheckBox();
      this.cbMainFormShowLog = new System.Windows.Forms.CheckBox();
      this.cbMainFormShowErrorDetails = new System.Windows.Forms.CheckBox();
      this.cbMainFormRecognizePinnedItems = new System.Windows.Forms.CheckBox();
      this.cbMainFormAutoRefreshList = new System.Windows.Forms.CheckBox();
      this.lblMainFormRefreshTime = new System.Windows.Forms.Label();
      this.numMainFormRefreshTime = new System.Windows.Forms.NumericUpDown();
      this.lblMainFormFetchBy = new System.Windows.Forms.Label();
      this.numMainFormFetchBy = new System.Windows.Forms.NumericUpDown();
      this.tabTrace = new System.Windows.Forms.TabPage();
      this.lblTraceFileName = new System.Windows.Forms.Label();
      this.tbTraceFileName = new System.Windows.Forms.TextBox();
      this.lblTraceLevel = new System.Windows.Forms.Label();
      this.cmbTraceLevel = new System.Windows.Forms.ComboBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.tabControl1.SuspendLayout();
      this.tabConnection.SuspendLayout();
      this.tabLocalFiles.SuspendLayout();
      this.tabSourceControl.SuspendLayout();
      this.tabMainForm.SuspendLayout();
      this.tabTrace.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.tabConnection,
        this.tabLocalFiles,
        this.tabSourceControl,
        this.tabMainForm,
        this.tabTrace});
      this.tabControl1.Location = new System.Drawing.Point(8, 8);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.Size = new System.Drawing.Size(400, 270);
      this.tabControl1.TabIndex = 0;
      // 
      // tabConnection
      // 
      this.tabConnection.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.lblConnectionDefaultUser,
        this.tbConnectionDefaultUser,
        this.lblConnectionDefaultServiceURL,
        this.tbConnectionDefaultServiceURL,
        this.lblConnectionDefaultDatabase,
        this.tbConnectionDefaultDatabase,
        this.lblConnectionTimeout,
        this.numConnectionTimeout});
      this.tabConnection.Name = "tabConnection";
      this.tabConnection.Size = new System.Drawing.Size(392, 244);
      this.tabConnection.TabIndex = 0;
      this.tabConnection.Text = "Connection";
      // 
      // lblConnectionDefaultUser
      // 
      this.lblConnectionDefaultUser.Location = new System.Drawing.Point(8, 13);
      this.lblConnectionDefaultUser.Name = "lblConnectionDefaultUser";
      this.lblConnectionDefaultUser.Size = new System.Drawing.Size(140, 16);
      this.lblConnectionDefaultUser.TabIndex = 0;
      this.lblConnectionDefaultUser.Text = "Default &user:";
      // 
      // tbConnectionDefaultUser
      // 
      this.tbConnectionDefaultUser.Location = new System.Drawing.Point(150, 10);
      this.tbConnectionDefaultUser.Name = "tbConnectionDefaultUser";
      this.tbConnectionDefaultUser.Size = new System.Drawing.Size(230, 20);
      this.tbConnectionDefaultUser.TabIndex = 1;
      this.tbConnectionDefaultUser.Text = "";
      // 
      // lblConnectionDefaultServiceURL
      // 
      this.lblConnectionDefaultServiceURL.Location = new System.Drawing.Point(8, 39);
      this.lblConnectionDefaultServiceURL.Name = "lblConnectionDefaultServiceURL";
      this.lblConnectionDefaultServiceURL.Size = new System.Drawing.Size(140, 16);
      this.lblConnectionDefaultServiceURL.TabIndex = 2;
      this.lblConnectionDefaultServiceURL.Text = "Service &URL:";
      // 
      // tbConnectionDefaultServiceURL
      // 
      this.tbConnectionDefaultServiceURL.Location = new System.Drawing.Point(150, 36);
      this.tbConnectionDefaultServiceURL.Name = "tbConnectionDefaultServiceURL";
      this.tbConnectionDefaultServiceURL.Size = new System.Drawing.Size(230, 20);
      this.tbConnectionDefaultServiceURL.TabIndex = 3;
      this.tbConnectionDefaultServiceURL.Text = "";
      // 
      // lblConnectionDefaultDatabase
      // 
      this.lblConnectionDefaultDatabase.Location = new System.Drawing.Point(8, 65);
      this.lblConnectionDefaultDatabase.Name = "lblConnectionDefaultDatabase";
      this.lblConnectionDefaultDatabase.Size = new System.Drawing.Size(140, 16);
      this.lblConnectionDefaultDatabase.TabIndex = 4;
      this.lblConnectionDefaultDatabase.Text = "&Database:";
      // 
      // tbConnectionDefaultDatabase
      // 
      this.tbConnectionDefaultDatabase.Location = new System.Drawing.Point(150, 62);
      this.tbConnectionDefaultDatabase.Name = "tbConnectionDefaultDatabase";
      this.tbConnectionDefaultDatabase.Size = new System.Drawing.Size(230, 20);
      this.tbConnectionDefaultDatabase.TabIndex = 5;
      this.tbConnectionDefaultDatabase.Text = "";
      // 
      // lblConnectionTimeout
      // 
      this.lblConnectionTimeout.Location = new System.Drawing.Point(8, 91);
      this.lblConnectionTimeout.Name = "lblConnectionTimeout";
      this.lblConnectionTimeout.Size = new System.Drawing.Size(140, 16);
      this.lblConnectionTimeout.TabIndex = 6;
      this.lblConnectionTimeout.Text = "&Timeout (ms):";
      // 
      // numConnectionTimeout
      // 
      this.numConnectionTimeout.Location = new System.Drawing.Point(150, 88);
      this.numConnectionTimeout.Name = "numConnectionTimeout";
      this.numConnectionTimeout.Size = new System.Drawing.Size(120, 20);
      this.numConnectionTimeout.TabIndex = 7;
      this.numConnectionTimeout.Minimum = new decimal(1000);
      this.numConnectionTimeout.Maximum = new decimal(3600000);
      // 
      // tabLocalFiles
      // 
      this.tabLocalFiles.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.lblLocalFilesWorkingFolder,
        this.tbLocalFilesWorkingFolder,
        this.cbLocalFilesUseReadOnly,
        this.cbLocalFilesSetCurrentTime,
        this.cbLocalFilesRemoveAfterDelete,
        this.cbLocalFilesDeleteLocalCopies,
        this.lblLocalFilesFileViewer,
        this.cmbLocalFilesFileViewer,
        this.lblLocalFilesExternalFileViewer,
        this.tbLocalFilesExternalFileViewer});
      this.tabLocalFiles.Name = "tabLocalFiles";
      this.tabLocalFiles.Size = new System.Drawing.Size(392, 244);
      this.tabLocalFiles.TabIndex = 1;
      this.tabLocalFiles.Text = "Local files";
      // 
      // lblLocalFilesWorkingFolder
      // 
      this.lblLocalFilesWorkingFolder.Location = new System.Drawing.Point(8, 13);
      this.lblLocalFilesWorkingFolder.Name = "lblLocalFilesWorkingFolder";
      this.lblLocalFilesWorkingFolder.Size = new System.Drawing.Size(140, 16);
      this.lblLocalFilesWorkingFolder.TabIndex = 0;
      this.lblLocalFilesWorkingFolder.Text = "&Working folder:";
      // 
      // tbLocalFilesWorkingFolder
      // 
      this.tbLocalFilesWorkingFolder.Location = new System.Drawing.Point(150, 10);
      this.tbLocalFilesWorkingFolder.Name = "tbLocalFilesWorkingFolder";
      this.tbLocalFilesWorkingFolder.Size = new System.Drawing.Size(230, 20);
      this.tbLocalFilesWorkingFolder.TabIndex = 1;
      this.tbLocalFilesWorkingFolder.Text = "";
      // 
      // cbLocalFilesUseReadOnly
      // 
      this.cbLocalFilesUseReadOnly.Location = new System.Drawing.Point(8, 36);
      this.cbLocalFilesUseReadOnly.Name = "cbLocalFilesUseReadOnly";
      this.cbLocalFilesUseReadOnly.Size = new System.Drawing.Size(370, 20);
      this.cbLocalFilesUseReadOnly.TabIndex = 2;
      this.cbLocalFilesUseReadOnly.Text = "Make local copies &read-only";
      // 
      // cbLocalFilesSetCurrentTime
      // 
      this.cbLocalFilesSetCurrentTime.Location = new System.Drawing.Point(8, 60);
      this.cbLocalFilesSetCurrentTime.Name = "cbLocalFilesSetCurrentTime";
      this.cbLocalFilesSetCurrentTime.Size = new System.Drawing.Size(370, 20);
      this.cbLocalFilesSetCurrentTime.TabIndex = 3;
      this.cbLocalFilesSetCurrentTime.Text = "Set the &current time on local copies";
      // 
      // cbLocalFilesRemoveAfterDelete
      // 
      this.cbLocalFilesRemoveAfterDelete.Location = new System.Drawing.Point(8, 84);
      this.cbLocalFilesRemoveAfterDelete.Name = "cbLocalFilesRemoveAfterDelete";
      this.cbLocalFilesRemoveAfterDelete.Size = new System.Drawing.Size(370, 20);
      this.cbLocalFilesRemoveAfterDelete.TabIndex = 4;
      this.cbLocalFilesRemoveAfterDelete.Text = "Remove local copies after &delete";
      // 
      // cbLocalFilesDeleteLocalCopies
      // 
      this.cbLocalFilesDeleteLocalCopies.Location = new System.Drawing.Point(8, 108);
      this.cbLocalFilesDeleteLocalCopies.Name = "cbLocalFilesDeleteLocalCopies";
      this.cbLocalFilesDeleteLocalCopies.Size = new System.Drawing.Size(370, 20);
      this.cbLocalFilesDeleteLocalCopies.TabIndex = 5;
      this.cbLocalFilesDeleteLocalCopies.Text = "Remove local copies after check &in";
      // 
      // lblLocalFilesFileViewer
      // 
      this.lblLocalFilesFileViewer.Location = new System.Drawing.Point(8, 135);
      this.lblLocalFilesFileViewer.Name = "lblLocalFilesFileViewer";
      this.lblLocalFilesFileViewer.Size = new System.Drawing.Size(140, 16);
      this.lblLocalFilesFileViewer.TabIndex = 6;
      this.lblLocalFilesFileViewer.Text = "&View files with:";
      // 
      // cmbLocalFilesFileViewer
      // 
      this.cmbLocalFilesFileViewer.Location = new System.Drawing.Point(150, 132);
      this.cmbLocalFilesFileViewer.Name = "cmbLocalFilesFileViewer";
      this.cmbLocalFilesFileViewer.Size = new System.Drawing.Size(230, 21);
      this.cmbLocalFilesFileViewer.TabIndex = 7;
      this.cmbLocalFilesFileViewer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbLocalFilesFileViewer.Items.AddRange(new object[] {"The system's handler", "An external program"});
      // 
      // lblLocalFilesExternalFileViewer
      // 
      this.lblLocalFilesExternalFileViewer.Location = new System.Drawing.Point(8, 161);
      this.lblLocalFilesExternalFileViewer.Name = "lblLocalFilesExternalFileViewer";
      this.lblLocalFilesExternalFileViewer.Size = new System.Drawing.Size(140, 16);
      this.lblLocalFilesExternalFileViewer.TabIndex = 8;
      this.lblLocalFilesExternalFileViewer.Text = "&External viewer:";
      // 
      // tbLocalFilesExternalFileViewer
      // 
      this.tbLocalFilesExternalFileViewer.Location = new System.Drawing.Point(150, 158);
      this.tbLocalFilesExternalFileViewer.Name = "tbLocalFilesExternalFileViewer";
      this.tbLocalFilesExternalFileViewer.Size = new System.Drawing.Size(230, 20);
      this.tbLocalFilesExternalFileViewer.TabIndex = 9;
      this.tbLocalFilesExternalFileViewer.Text = "";
      // 
      // tabSourceControl
      // 
      this.tabSourceControl.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.cbSourceControlAlwaysRecursiveOnProject,
        this.cbSourceControlUseSilientCheckOut,
        this.cbSourceControlUseSilientCheckIn,
        this.cbSourceControlDoCheckOutBeforeEdit,
        this.cbSourceControlKeepCheckedOut,
        this.cbSourceControlOverwriteCheckedoutFiles,
        this.lblSourceControlExternalDiffUtility,
        this.tbSourceControlExternalDiffUtility,
        this.lblSourceControlHistoryReportTemplate,
        this.tbSourceControlHistoryReportTemplate});
      this.tabSourceControl.Name = "tabSourceControl";
      this.tabSourceControl.Size = new System.Drawing.Size(392, 244);
      this.tabSourceControl.TabIndex = 2;
      this.tabSourceControl.Text = "Source control";
      // 
      // cbSourceControlAlwaysRecursiveOnProject
      // 
      this.cbSourceControlAlwaysRecursiveOnProject.Location = new System.Drawing.Point(8, 10);
      this.cbSourceControlAlwaysRecursiveOnProject.Name = "cbSourceControlAlwaysRecursiveOnProject";
      this.cbSourceControlAlwaysRecursiveOnProject.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlAlwaysRecursiveOnProject.TabIndex = 0;
      this.cbSourceControlAlwaysRecursiveOnProject.Text = "Always &recursive on projects";
      // 
      // cbSourceControlUseSilientCheckOut
      // 
      this.cbSourceControlUseSilientCheckOut.Location = new System.Drawing.Point(8, 34);
      this.cbSourceControlUseSilientCheckOut.Name = "cbSourceControlUseSilientCheckOut";
      this.cbSourceControlUseSilientCheckOut.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlUseSilientCheckOut.TabIndex = 1;
      this.cbSourceControlUseSilientCheckOut.Text = "Check &out without asking";
      // 
      // cbSourceControlUseSilientCheckIn
      // 
      this.cbSourceControlUseSilientCheckIn.Location = new System.Drawing.Point(8, 58);
      this.cbSourceControlUseSilientCheckIn.Name = "cbSourceControlUseSilientCheckIn";
      this.cbSourceControlUseSilientCheckIn.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlUseSilientCheckIn.TabIndex = 2;
      this.cbSourceControlUseSilientCheckIn.Text = "Check &in without asking";
      // 
      // cbSourceControlDoCheckOutBeforeEdit
      // 
      this.cbSourceControlDoCheckOutBeforeEdit.Location = new System.Drawing.Point(8, 82);
      this.cbSourceControlDoCheckOutBeforeEdit.Name = "cbSourceControlDoCheckOutBeforeEdit";
      this.cbSourceControlDoCheckOutBeforeEdit.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlDoCheckOutBeforeEdit.TabIndex = 3;
      this.cbSourceControlDoCheckOutBeforeEdit.Text = "Check out &before edit";
      // 
      // cbSourceControlKeepCheckedOut
      // 
      this.cbSourceControlKeepCheckedOut.Location = new System.Drawing.Point(8, 106);
      this.cbSourceControlKeepCheckedOut.Name = "cbSourceControlKeepCheckedOut";
      this.cbSourceControlKeepCheckedOut.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlKeepCheckedOut.TabIndex = 4;
      this.cbSourceControlKeepCheckedOut.Text = "&Keep files checked out after check in";
      // 
      // cbSourceControlOverwriteCheckedoutFiles
      // 
      this.cbSourceControlOverwriteCheckedoutFiles.Location = new System.Drawing.Point(8, 130);
      this.cbSourceControlOverwriteCheckedoutFiles.Name = "cbSourceControlOverwriteCheckedoutFiles";
      this.cbSourceControlOverwriteCheckedoutFiles.Size = new System.Drawing.Size(370, 20);
      this.cbSourceControlOverwriteCheckedoutFiles.TabIndex = 5;
      this.cbSourceControlOverwriteCheckedoutFiles.Text = "&Get overwrites my checked-out files";
      // 
      // lblSourceControlExternalDiffUtility
      // 
      this.lblSourceControlExternalDiffUtility.Location = new System.Drawing.Point(8, 157);
      this.lblSourceControlExternalDiffUtility.Name = "lblSourceControlExternalDiffUtility";
      this.lblSourceControlExternalDiffUtility.Size = new System.Drawing.Size(140, 16);
      this.lblSourceControlExternalDiffUtility.TabIndex = 6;
      this.lblSourceControlExternalDiffUtility.Text = "&Diff utility (%1 %2 %3):";
      // 
      // tbSourceControlExternalDiffUtility
      // 
      this.tbSourceControlExternalDiffUtility.Location = new System.Drawing.Point(150, 154);
      this.tbSourceControlExternalDiffUtility.Name = "tbSourceControlExternalDiffUtility";
      this.tbSourceControlExternalDiffUtility.Size = new System.Drawing.Size(230, 20);
      this.tbSourceControlExternalDiffUtility.TabIndex = 7;
      this.tbSourceControlExternalDiffUtility.Text = "";
      // 
      // lblSourceControlHistoryReportTemplate
      // 
      this.lblSourceControlHistoryReportTemplate.Location = new System.Drawing.Point(8, 183);
      this.lblSourceControlHistoryReportTemplate.Name = "lblSourceControlHistoryReportTemplate";
      this.lblSourceControlHistoryReportTemplate.Size = new System.Drawing.Size(140, 16);
      this.lblSourceControlHistoryReportTemplate.TabIndex = 8;
      this.lblSourceControlHistoryReportTemplate.Text = "&History report template:";
      // 
      // tbSourceControlHistoryReportTemplate
      // 
      this.tbSourceControlHistoryReportTemplate.Location = new System.Drawing.Point(150, 180);
      this.tbSourceControlHistoryReportTemplate.Name = "tbSourceControlHistoryReportTemplate";
      this.tbSourceControlHistoryReportTemplate.Size = new System.Drawing.Size(230, 20);
      this.tbSourceControlHistoryReportTemplate.TabIndex = 9;
      this.tbSourceControlHistoryReportTemplate.Text = "";
      // 
      // tabMainForm
      // 
      this.tabMainForm.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.cbMainFormShowToolbar,
        this.cbMainFormShowStatusbar,
        this.cbMainFormShowLog,
        this.cbMainFormShowErrorDetails,
        this.cbMainFormRecognizePinnedItems,
        this.cbMainFormAutoRefreshList,
        this.lblMainFormRefreshTime,
        this.numMainFormRefreshTime,
        this.lblMainFormFetchBy,
        this.numMainFormFetchBy});
      this.tabMainForm.Name = "tabMainForm";
      this.tabMainForm.Size = new System.Drawing.Size(392, 244);
      this.tabMainForm.TabIndex = 3;
      this.tabMainForm.Text = "Explorer";
      // 
      // cbMainFormShowToolbar
      // 
      this.cbMainFormShowToolbar.Location = new System.Drawing.Point(8, 10);
      this.cbMainFormShowToolbar.Name = "cbMainFormShowToolbar";
      this.cbMainFormShowToolbar.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormShowToolbar.TabIndex = 0;
      this.cbMainFormShowToolbar.Text = "Show the &toolbar";
      // 
      // cbMainFormShowStatusbar
      // 
      this.cbMainFormShowStatusbar.Location = new System.Drawing.Point(8, 34);
      this.cbMainFormShowStatusbar.Name = "cbMainFormShowStatusbar";
      this.cbMainFormShowStatusbar.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormShowStatusbar.TabIndex = 1;
      this.cbMainFormShowStatusbar.Text = "Show the &status bar";
      // 
      // cbMainFormShowLog
      // 
      this.cbMainFormShowLog.Location = new System.Drawing.Point(8, 58);
      this.cbMainFormShowLog.Name = "cbMainFormShowLog";
      this.cbMainFormShowLog.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormShowLog.TabIndex = 2;
      this.cbMainFormShowLog.Text = "Show the &log";
      // 
      // cbMainFormShowErrorDetails
      // 
      this.cbMainFormShowErrorDetails.Location = new System.Drawing.Point(8, 82);
      this.cbMainFormShowErrorDetails.Name = "cbMainFormShowErrorDetails";
      this.cbMainFormShowErrorDetails.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormShowErrorDetails.TabIndex = 3;
      this.cbMainFormShowErrorDetails.Text = "Show error &details";
      // 
      // cbMainFormRecognizePinnedItems
      // 
      this.cbMainFormRecognizePinnedItems.Location = new System.Drawing.Point(8, 106);
      this.cbMainFormRecognizePinnedItems.Name = "cbMainFormRecognizePinnedItems";
      this.cbMainFormRecognizePinnedItems.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormRecognizePinnedItems.TabIndex = 4;
      this.cbMainFormRecognizePinnedItems.Text = "Recognize &pinned items";
      // 
      // cbMainFormAutoRefreshList
      // 
      this.cbMainFormAutoRefreshList.Location = new System.Drawing.Point(8, 130);
      this.cbMainFormAutoRefreshList.Name = "cbMainFormAutoRefreshList";
      this.cbMainFormAutoRefreshList.Size = new System.Drawing.Size(370, 20);
      this.cbMainFormAutoRefreshList.TabIndex = 5;
      this.cbMainFormAutoRefreshList.Text = "&Refresh the list automatically";
      // 
      // lblMainFormRefreshTime
      // 
      this.lblMainFormRefreshTime.Location = new System.Drawing.Point(8, 157);
      this.lblMainFormRefreshTime.Name = "lblMainFormRefreshTime";
      this.lblMainFormRefreshTime.Size = new System.Drawing.Size(140, 16);
      this.lblMainFormRefreshTime.TabIndex = 6;
      this.lblMainFormRefreshTime.Text = "Refresh &every (ms):";
      // 
      // numMainFormRefreshTime
      // 
      this.numMainFormRefreshTime.Location = new System.Drawing.Point(150, 154);
      this.numMainFormRefreshTime.Name = "numMainFormRefreshTime";
      this.numMainFormRefreshTime.Size = new System.Drawing.Size(120, 20);
      this.numMainFormRefreshTime.TabIndex = 7;
      this.numMainFormRefreshTime.Minimum = new decimal(1000);
      this.numMainFormRefreshTime.Maximum = new decimal(86400000);
      // 
      // lblMainFormFetchBy
      // 
      this.lblMainFormFetchBy.Location = new System.Drawing.Point(8, 183);
      this.lblMainFormFetchBy.Name = "lblMainFormFetchBy";
      this.lblMainFormFetchBy.Size = new System.Drawing.Size(140, 16);
      this.lblMainFormFetchBy.TabIndex = 8;
      this.lblMainFormFetchBy.Text = "&Fetch by (items):";
      // 
      // numMainFormFetchBy
      // 
      this.numMainFormFetchBy.Location = new System.Drawing.Point(150, 180);
      this.numMainFormFetchBy.Name = "numMainFormFetchBy";
      this.numMainFormFetchBy.Size = new System.Drawing.Size(120, 20);
      this.numMainFormFetchBy.TabIndex = 9;
      this.numMainFormFetchBy.Minimum = new decimal(1);
      this.numMainFormFetchBy.Maximum = new decimal(1000);
      // 
      // tabTrace
      // 
      this.tabTrace.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.lblTraceFileName,
        this.tbTraceFileName,
        this.lblTraceLevel,
        this.cmbTraceLevel});
      this.tabTrace.Name = "tabTrace";
      this.tabTrace.Size = new System.Drawing.Size(392, 244);
      this.tabTrace.TabIndex = 4;
      this.tabTrace.Text = "Trace";
      // 
      // lblTraceFileName
      // 
      this.lblTraceFileName.Location = new System.Drawing.Point(8, 13);
      this.lblTraceFileName.Name = "lblTraceFileName";
      this.lblTraceFileName.Size = new System.Drawing.Size(140, 16);
      this.lblTraceFileName.TabIndex = 0;
      this.lblTraceFileName.Text = "Trace &file:";
      // 
      // tbTraceFileName
      // 
      this.tbTraceFileName.Location = new System.Drawing.Point(150, 10);
      this.tbTraceFileName.Name = "tbTraceFileName";
      this.tbTraceFileName.Size = new System.Drawing.Size(230, 20);
      this.tbTraceFileName.TabIndex = 1;
      this.tbTraceFileName.Text = "";
      // 
      // lblTraceLevel
      // 
      this.lblTraceLevel.Location = new System.Drawing.Point(8, 39);
      this.lblTraceLevel.Name = "lblTraceLevel";
      this.lblTraceLevel.Size = new System.Drawing.Size(140, 16);
      this.lblTraceLevel.TabIndex = 2;
      this.lblTraceLevel.Text = "Trace &level:";
      // 
      // cmbTraceLevel
      // 
      this.cmbTraceLevel.Location = new System.Drawing.Point(150, 36);
      this.cmbTraceLevel.Name = "cmbTraceLevel";
      this.cmbTraceLevel.Size = new System.Drawing.Size(230, 21);
      this.cmbTraceLevel.TabIndex = 3;
      this.cmbTraceLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbTraceLevel.Items.AddRange(new object[] {"Off", "Error", "Warning", "Info", "Verbose"});
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(252, 286);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 1;
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Location = new System.Drawing.Point(337, 286);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      // 
      // SettingsDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(416, 318);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
        this.tabControl1,
        this.buttonOK,
        this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Name = "SettingsDialog";
      this.Text = "Settings";
      this.tabTrace.ResumeLayout(false);
      this.tabMainForm.ResumeLayout(false);
      this.tabSourceControl.ResumeLayout(false);
      this.tabLocalFiles.ResumeLayout(false);
      this.tabConnection.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Runs only on OK and copies every control back into config in the order the constructor read
    /// them. A setting the dialog shows but leaves out here would silently keep its old value.
    /// </summary>
    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      config.Connection.DefaultUser = tbConnectionDefaultUser.Text;
      config.Connection.DefaultServiceURL = tbConnectionDefaultServiceURL.Text;
      config.Connection.DefaultDatabase = tbConnectionDefaultDatabase.Text;
      // The control keeps Value within 1000..3600000, so the cast from decimal always fits an int.
      config.Connection.Timeout = (int)numConnectionTimeout.Value;
      config.LocalFiles.WorkingFolder = tbLocalFilesWorkingFolder.Text;
      config.LocalFiles.UseReadOnly = cbLocalFilesUseReadOnly.Checked;
      config.LocalFiles.SetCurrentTime = cbLocalFilesSetCurrentTime.Checked;
      config.LocalFiles.RemoveAfterDelete = cbLocalFilesRemoveAfterDelete.Checked;
      config.LocalFiles.DeleteLocalCopies = cbLocalFilesDeleteLocalCopies.Checked;
      // This reverses the constructor's mapping. The DropDownList style stops free text, so after
      // loading the index stays 0 or 1.
      config.LocalFiles.FileViewer = (ExternalFileViewer)cmbLocalFilesFileViewer.SelectedIndex;
      config.LocalFiles.ExternalFileViewer = tbLocalFilesExternalFileViewer.Text;
      config.SourceControl.AlwaysRecursiveOnProject = cbSourceControlAlwaysRecursiveOnProject.Checked;
      config.SourceControl.UseSilientCheckOut = cbSourceControlUseSilientCheckOut.Checked;
      config.SourceControl.UseSilientCheckIn = cbSourceControlUseSilientCheckIn.Checked;
      config.SourceControl.DoCheckOutBeforeEdit = cbSourceControlDoCheckOutBeforeEdit.Checked;
      config.SourceControl.KeepCheckedOut = cbSourceControlKeepCheckedOut.Checked;
      config.SourceControl.OverwriteCheckedoutFiles = cbSourceControlOverwriteCheckedoutFiles.Checked;
      config.SourceControl.ExternalDiffUtility = tbSourceControlExternalDiffUtility.Text;
      config.SourceControl.HistoryReportTemplate = tbSourceControlHistoryReportTemplate.Text;
      config.MainForm.ShowToolbar = cbMainFormShowToolbar.Checked;
      config.MainForm.ShowStatusbar = cbMainFormShowStatusbar.Checked;
      config.MainForm.ShowLog = cbMainFormShowLog.Checked;
      config.MainForm.ShowErrorDetails = cbMainFormShowErrorDetails.Checked;
      config.MainForm.RecognizePinnedItems = cbMainFormRecognizePinnedItems.Checked;
      config.MainForm.AutoRefreshList = cbMainFormAutoRefreshList.Checked;
      // The range 1000..86400000 also fits an int, so this cast cannot overflow.
      config.MainForm.RefreshTime = (int)numMainFormRefreshTime.Value;
      config.MainForm.FetchBy = (int)numMainFormFetchBy.Value;
      config.Trace.FileName = tbTraceFileName.Text;
      // Index 0 through 4 maps back to Off through Verbose.
      config.Trace.Level = (System.Diagnostics.TraceLevel)cmbTraceLevel.SelectedIndex;

      // Save runs only after every field is copied, so the stored settings match the dialog as a
      // whole.
      config.Save();
    }

    /// <summary>
    /// The settings being edited: set once in the constructor and written to only by
    /// buttonOK_Click.
    /// </summary>
    private Config config;
  }
}
