/*
 * Implements the main window of a repository browser: a tree of server folders on the left, a list
 * of the selected folder's items, a log text box, and a status bar with a stop button and a
 * progress bar. Login and logout run on thread-pool threads through delegate BeginInvoke; EndLogin
 * then builds one Command object per operation on the new service. Listing and other repository
 * work is wrapped in QCommand objects and handed to a CommandQueue, whose start, fetch, finish and
 * error events write the log and post tree and list rebuilds to the UI thread. Each tree node's
 * EntryLink holds the names of the folder's children, which join the folder path to form keys into
 * entryCache, so a folder can be redrawn without a server call. The sbStop panel's style marks
 * whether a command is running, and config is loaded in the constructor and saved on login, on a
 * new working folder and on close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Threading;
using System.Drawing;
using SybeTor.SCCClient;
using SybeTor.SCCGUI;
using FilterOptions = SybeTor.SCCClient.localhost.FilterOptions;

namespace SybeTor.RepositoryExplorer
{
  public partial class MainForm : System.Windows.Forms.Form
  {
    #region tree and list view constants
    // folder icons:
    const int IMG_FOLDER = 5;
    /// <summary>
    /// Folder state icons follow IMG_FOLDER (5) in smallIcons: deleted 6, missing 7, unknown 8.
    /// CreateNode and UpdateItem pick among them.
    /// </summary>
    const int IMG_FOLDER_DELETED = 6;
    const int IMG_FOLDER_MISSING = 7;
    const int IMG_FOLDER_UNKNOWN = 8;

    // file icons:
    const int IMG_FILE = 0;
    /// <summary>
    /// File state values double as offsets. UpdateItem adds changed 1, checked 2, deleted 3 or
    /// missing 4 to a base of IMG_BINARY_FILE (0) or IMG_TEXT_FILE (9), so smallIcons must keep
    /// that layout for both bases.
    /// </summary>
    const int IMG_FILE_CHANGED = 1;
    const int IMG_FILE_CHECKED = 2;
    const int IMG_FILE_DELETED = 3;
    const int IMG_FILE_MISSING = 4;
    /// <summary>
    /// Shares index 0 with IMG_FILE; it is the base from which binary-file state icons are offset.
    /// </summary>
    const int IMG_BINARY_FILE = 0;
    const int IMG_TEXT_FILE = 9;
    /// <summary>
    /// Unknown and pinned icons are fixed indices and are never used as offsets.
    /// </summary>
    const int IMG_FILE_UNKNOWN = 14;
    const int IMG_FILE_PINNED = 15;
    #endregion

    /// <summary>
    /// Filled by Main from the command line before Application.Run. When it is not null,
    /// MainForm_Load starts a login with it.
    /// </summary>
    internal IUser loginUser = null;
    #region private members
    /// <summary>
    /// Loaded in the constructor. The login, working-folder, settings and closing handlers change
    /// it, and each of them calls Save afterwards.
    /// </summary>
    private Config config;
    /// <summary>
    /// Created by Login on a pool thread. It is null before the first login and after a logout or a
    /// failed login, and every command object is built on it.
    /// </summary>
    private ServiceProvider service;
    /// <summary>
    /// Runs queued QCommand objects. Its start, fetch, finish and error events are attached in the
    /// constructor before anything can be queued.
    /// </summary>
    private CommandQueue commands;
    /// <summary>
    /// Created in Initialize and keyed by normalised server path. FetchEntries and UpdateList fill
    /// it, and listTimer_Tick reads it to rebuild a folder without a server call.
    /// </summary>
    private EntryCache entryCache;
    /// <summary>
    /// The command fields are null until EndLogin creates them, and Logout and MainForm_Closing set
    /// them back to null. Handlers that use them depend on a successful login having happened
    /// first.
    /// </summary>
    private Command cmdAdd;
    private Command cmdBranch;
    private Command cmdCheckIn;
    private Command cmdCheckOut;
    private Command cmdDelete;
    private Command cmdGet;
    private Command cmdGetLabel;
    private Command cmdLabel;
    private Command cmdList;
    private Command cmdMove;
    private Command cmdShare;
    private Command cmdUndoCheckOut;
    private Command cmdDestroy;
    private Command cmdRecover;
    #endregion
    private System.Windows.Forms.ImageList tbImages;
    private System.Windows.Forms.MenuItem miSort;
    private System.Windows.Forms.MenuItem miFilter;
    private System.Windows.Forms.RichTextBox rtbMessageBox;
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem menuItem6;
    private System.Windows.Forms.MenuItem menuItem7;
    private System.Windows.Forms.MenuItem menuItem9;
    private System.Windows.Forms.MenuItem menuItem16;
    private System.Windows.Forms.MenuItem menuItem21;
    private System.Windows.Forms.MenuItem menuItem24;
    private System.Windows.Forms.MenuItem menuItem29;
    private System.Windows.Forms.MenuItem menuItem46;
    private System.Windows.Forms.MenuItem menuItem50;
    private System.Windows.Forms.MenuItem menuItem56;
    private System.Windows.Forms.MenuItem menuItem58;
    private System.Windows.Forms.MenuItem menuItem63;
    private System.Windows.Forms.MenuItem menuItem66;
    private System.Windows.Forms.ToolBar tbMain;
    private System.Windows.Forms.ToolBarButton separator1;
    private System.Windows.Forms.ToolBarButton tbtnAdd;
    private System.Windows.Forms.ToolBarButton tbtnDeleteFrom;
    private System.Windows.Forms.ContextMenu contextMenu1;
    private System.Windows.Forms.MenuItem menuItem75;
    private System.Windows.Forms.ToolBarButton tbtnShare;
    private System.Windows.Forms.ToolBarButton tbtnBranch;
    private System.Windows.Forms.ToolBarButton tbtnGetLatestVersion;
    private System.Windows.Forms.ToolBarButton tbtnHistory;
    private System.Windows.Forms.ToolBarButton tbtnCheckOut;
    private System.Windows.Forms.ToolBarButton tbtnCheckIn;
    private System.Windows.Forms.ToolBarButton tbtnUndoCheckOut;
    private System.Windows.Forms.ToolBarButton tbtnLabel;
    private System.Windows.Forms.ToolBarButton separator2;
    private System.Windows.Forms.ToolBarButton separator3;
    private System.Windows.Forms.ToolBarButton separator4;
    private System.Windows.Forms.ToolBarButton tbtnSearch;
    private System.Windows.Forms.ToolBarButton tbtnRefresh;
    private System.Windows.Forms.ToolBarButton tbtnUpLevel;
    private System.Windows.Forms.ToolBarButton tbtnView;
    private System.Windows.Forms.ToolBarButton tbtnEdit;
    private System.Windows.Forms.ToolBarButton tbtnSettings;
    private System.Windows.Forms.StatusBar statusBar1;
    private System.Windows.Forms.StatusBarPanel sbStatus;
    private System.Windows.Forms.StatusBarPanel sbServer;
    /// <summary>
    /// Its Style serves as the busy flag. Text means a command is running and the panel can be
    /// clicked to stop it, and OwnerDraw means idle.
    /// </summary>
    private System.Windows.Forms.StatusBarPanel sbStop;
    private System.Windows.Forms.StatusBarPanel sbProgress;
    /// <summary>
    /// statusBar1_DrawItem moves this bar over the sbProgress panel. timer advances it by one step
    /// per tick until Maximum, which Initialize sets from the connection timeout.
    /// </summary>
    private System.Windows.Forms.ProgressBar Progress;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.Splitter splitter2;
    private System.Windows.Forms.ImageList smallIcons;
    private System.Windows.Forms.ColumnHeader clmnName;
    private System.Windows.Forms.ColumnHeader clmnVersion;
    private System.Windows.Forms.ColumnHeader clmnTimestamp;
    private System.Windows.Forms.ColumnHeader clmnStatus;
    private System.Windows.Forms.MenuItem miProperties;
    private System.Windows.Forms.MenuItem miExit;
    private System.Windows.Forms.MenuItem miViewFile;
    private System.Windows.Forms.MenuItem miEditFile;
    private System.Windows.Forms.MenuItem miSelectAll;
    private System.Windows.Forms.MenuItem miInvertSelection;
    private System.Windows.Forms.MenuItem miRefresh;
    private System.Windows.Forms.MenuItem miUpOneLevel;
    private System.Windows.Forms.MenuItem miList;
    private System.Windows.Forms.MenuItem miDetails;
    private System.Windows.Forms.MenuItem miSortByName;
    private System.Windows.Forms.MenuItem miSortByType;
    private System.Windows.Forms.MenuItem miSortByDate;
    private System.Windows.Forms.MenuItem miSearch;
    private System.Windows.Forms.MenuItem miShowChanged;
    private System.Windows.Forms.MenuItem miShowCheckedOut;
    private System.Windows.Forms.MenuItem miShowRemoved;
    private System.Windows.Forms.MenuItem miShowMissed;
    private System.Windows.Forms.MenuItem miShowUnknown;
    private System.Windows.Forms.MenuItem miLogin;
    private System.Windows.Forms.MenuItem miLogout;
    private System.Windows.Forms.MenuItem miRepositoryDelete;
    private System.Windows.Forms.MenuItem miRepositoryRename;
    private System.Windows.Forms.MenuItem miMoveToProject;
    private System.Windows.Forms.MenuItem miShare;
    private System.Windows.Forms.MenuItem miBranch;
    private System.Windows.Forms.MenuItem miHistory;
    private System.Windows.Forms.MenuItem miGetLatestVersion;
    private System.Windows.Forms.MenuItem miCheckOut;
    private System.Windows.Forms.MenuItem miCheckIn;
    private System.Windows.Forms.MenuItem miUndoCheckOut;
    private System.Windows.Forms.MenuItem miCreateLabel;
    private System.Windows.Forms.MenuItem miGetLabeledVersion;
    private System.Windows.Forms.MenuItem miSettings;
    private System.Windows.Forms.MenuItem miAbout;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.MenuItem miSetWorkingFolder;
    private System.Windows.Forms.TreeView WorkingFolderTree;
    private System.Windows.Forms.ListView CurrentFolderList;
    private System.Windows.Forms.ToolBarButton tbtnLogin;
    private System.Windows.Forms.MenuItem miCreateNewProject;
    private System.Windows.Forms.MenuItem miAddToRepository;
    private System.Windows.Forms.MenuItem cmiCreateNewProject;
    private System.Windows.Forms.MenuItem cmiAddToRepository;
    private System.Windows.Forms.MenuItem miShowTheOthers;
    private System.Windows.Forms.ToolBarButton tbtnSetWorkingFolder;
    private System.Windows.Forms.ContextMenu contextMenu2;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem menuItem8;
    private System.Windows.Forms.MenuItem menuItem10;
    private System.Windows.Forms.PageSetupDialog pageSetupDialog;
    /// <summary>
    /// Each tick calls miRefresh_Click with a non-null sender, so the cache is tried first. It runs
    /// only while AutoRefreshList is on, and Initialize then sets its interval from RefreshTime.
    /// </summary>
    private System.Windows.Forms.Timer refreshTimer;
    /// <summary>
    /// A 500 ms one-shot delay before listTimer_Tick, which gathers bursts of refresh requests into
    /// one.
    /// </summary>
    private System.Windows.Forms.Timer listTimer;
    private System.Windows.Forms.MenuItem miRecover;
    private System.Windows.Forms.ContextMenu contextMenu3;
    private System.Windows.Forms.MenuItem menuItem13;
    private System.Windows.Forms.MenuItem menuItem22;
    private System.Windows.Forms.MenuItem menuItem25;
    private System.Windows.Forms.MenuItem menuItem31;
    private System.Windows.Forms.MenuItem itmAddToRepository;
    private System.Windows.Forms.MenuItem itmDelete;
    private System.Windows.Forms.MenuItem itmRecover;
    private System.Windows.Forms.MenuItem itmRename;
    private System.Windows.Forms.MenuItem itmHistory;
    private System.Windows.Forms.MenuItem itmGetLatestVersion;
    private System.Windows.Forms.MenuItem itmCheckOut;
    private System.Windows.Forms.MenuItem itmUndoCheckOut;
    private System.Windows.Forms.MenuItem itmProperties;
    private System.Windows.Forms.MenuItem itmCheckIn;
    private System.Windows.Forms.MenuItem menuItem11;
    private System.Windows.Forms.MenuItem itmView;
    /// <summary>
    /// A System.Timers.Timer whose SynchronizingObject is the form, so Elapsed runs on the UI
    /// thread. It drives the progress bar and the command timeout.
    /// </summary>
    private System.Timers.Timer timer;
    private System.Windows.Forms.FolderBrowserDialog openFolderDialog;
    private System.Windows.Forms.MenuItem itmEdit;

    /// <summary>
    /// DateTime ticks recorded by StartProgress. EndProgress subtracts them to report elapsed
    /// seconds.
    /// </summary>
    private long startTime;

    /// <summary>
    /// Builds the designer controls and restores the saved window placement. It then creates the
    /// Control.Invoke delegates and the command queue with its handlers, and applies the remaining
    /// settings through Initialize. Initialize needs both config and the designer's timer, so it
    /// comes last.
    /// </summary>
    public MainForm()
    {
      InitializeComponent();

      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
      // The stop panel starts owner-drawn, which is the idle state. StartProgress switches it to
      // Text while a command runs.
      sbStop.Style = StatusBarPanelStyle.OwnerDraw;

      // Must come before the placement code below and before Initialize, which both read it.
      config = Config.Load();
      // StartPosition is Manual in InitializeComponent, so these saved coordinates are kept rather
      // than replaced by a default position.
      Location = new Point(config.MainForm.Left, config.MainForm.Top);
      Size = new Size(config.MainForm.Width, config.MainForm.Height);
      switch(config.MainForm.WindowState)
      {
      // Window state codes: -1 minimised, 0 normal, 1 maximised. MainForm_Closing writes them. Any
      // other value keeps the designer default.
      case -1:
        WindowState = FormWindowState.Minimized;
        break;

      case 0:
        WindowState = FormWindowState.Normal;
        break;

      case 1:
        WindowState = FormWindowState.Maximized;
        break;
      }

      // These delegates are the targets used with Control.Invoke, so worker-thread callbacks
      // update the tree and list on the UI thread.
      updateListView = new UpdateListView(UpdateCurrentFolderList);
      updateTreeView = new UpdateTreeView(UpdateWorkingFolderTree);

      // The queue is created and its handlers attached before any code path can add a command.
      commands = new CommandQueue();
      commands.OnFetchEntries += new FetchedEntryEventHandler(FetchEntries);
      commands.OnStart += new CommandQueueEventHandler(CommandStartHandler);
      commands.OnFinish += new CommandQueueEventHandler(CommandFinishHandler);
      commands.OnError += new CommandQueueEventHandler(ErrorHandler);

      Initialize();
    }

   /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the image lists and Windows Forms timers created with it in
      // InitializeComponent.
      if(disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.miSetWorkingFolder = new System.Windows.Forms.MenuItem();
      this.menuItem9 = new System.Windows.Forms.MenuItem();
      this.miProperties = new System.Windows.Forms.MenuItem();
      this.menuItem29 = new System.Windows.Forms.MenuItem();
      this.miExit = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.miViewFile = new System.Windows.Forms.MenuItem();
      this.miEditFile = new System.Windows.Forms.MenuItem();
      this.menuItem16 = new System.Windows.Forms.MenuItem();
      this.miSelectAll = new System.Windows.Forms.MenuItem();
      this.miInvertSelection = new System.Windows.Forms.MenuItem();
      this.menuItem3 = new System.Windows.Forms.MenuItem();
      this.miRefresh = new System.Windows.Forms.MenuItem();
      this.miUpOneLevel = new System.Windows.Forms.MenuItem();
      this.menuItem21 = new System.Windows.Forms.MenuItem();
      this.miList = new System.Windows.Forms.MenuItem();
      this.miDetails = new System.Windows.Forms.MenuItem();
      this.menuItem66 = new System.Windows.Forms.MenuItem();
      this.miSort = new System.Windows.Forms.MenuItem();
      this.miSortByName = new System.Windows.Forms.MenuItem();
      this.miSortByType = new System.Windows.Forms.MenuItem();
      this.miSortByDate = new System.Windows.Forms.MenuItem();
      this.miSearch = new System.Windows.Forms.MenuItem();
      this.menuItem24 = new System.Windows.Forms.MenuItem();
      this.miFilter = new System.Windows.Forms.MenuItem();
      this.miShowChanged = new System.Windows.Forms.MenuItem();
      this.miShowCheckedOut = new System.Windows.Forms.MenuItem();
      this.miShowRemoved = new System.Windows.Forms.MenuItem();
      this.miShowMissed = new System.Windows.Forms.MenuItem();
      this.miShowUnknown = new System.Windows.Forms.MenuItem();
      this.miShowTheOthers = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.miLogin = new System.Windows.Forms.MenuItem();
      this.miLogout = new System.Windows.Forms.MenuItem();
      this.menuItem46 = new System.Windows.Forms.MenuItem();
      this.miCreateNewProject = new System.Windows.Forms.MenuItem();
      this.miAddToRepository = new System.Windows.Forms.MenuItem();
      this.menuItem50 = new System.Windows.Forms.MenuItem();
      this.miRepositoryDelete = new System.Windows.Forms.MenuItem();
      this.miRecover = new System.Windows.Forms.MenuItem();
      this.miRepositoryRename = new System.Windows.Forms.MenuItem();
      this.miMoveToProject = new System.Windows.Forms.MenuItem();
      this.miShare = new System.Windows.Forms.MenuItem();
      this.miBranch = new System.Windows.Forms.MenuItem();
      this.menuItem56 = new System.Windows.Forms.MenuItem();
      this.miHistory = new System.Windows.Forms.MenuItem();
      this.menuItem58 = new System.Windows.Forms.MenuItem();
      this.miGetLatestVersion = new System.Windows.Forms.MenuItem();
      this.miCheckOut = new System.Windows.Forms.MenuItem();
      this.miCheckIn = new System.Windows.Forms.MenuItem();
      this.miUndoCheckOut = new System.Windows.Forms.MenuItem();
      this.menuItem63 = new System.Windows.Forms.MenuItem();
      this.miCreateLabel = new System.Windows.Forms.MenuItem();
      this.miGetLabeledVersion = new System.Windows.Forms.MenuItem();
      this.menuItem6 = new System.Windows.Forms.MenuItem();
      this.miSettings = new System.Windows.Forms.MenuItem();
      this.menuItem7 = new System.Windows.Forms.MenuItem();
      this.miAbout = new System.Windows.Forms.MenuItem();
      this.tbMain = new System.Windows.Forms.ToolBar();
      this.tbtnSetWorkingFolder = new System.Windows.Forms.ToolBarButton();
      this.tbtnUpLevel = new System.Windows.Forms.ToolBarButton();
      this.tbtnRefresh = new System.Windows.Forms.ToolBarButton();
      this.tbtnSearch = new System.Windows.Forms.ToolBarButton();
      this.tbtnView = new System.Windows.Forms.ToolBarButton();
      this.tbtnEdit = new System.Windows.Forms.ToolBarButton();
      this.separator1 = new System.Windows.Forms.ToolBarButton();
      this.tbtnLogin = new System.Windows.Forms.ToolBarButton();
      this.tbtnAdd = new System.Windows.Forms.ToolBarButton();
      this.contextMenu1 = new System.Windows.Forms.ContextMenu();
      this.cmiCreateNewProject = new System.Windows.Forms.MenuItem();
      this.menuItem75 = new System.Windows.Forms.MenuItem();
      this.cmiAddToRepository = new System.Windows.Forms.MenuItem();
      this.tbtnDeleteFrom = new System.Windows.Forms.ToolBarButton();
      this.tbtnShare = new System.Windows.Forms.ToolBarButton();
      this.tbtnBranch = new System.Windows.Forms.ToolBarButton();
      this.separator2 = new System.Windows.Forms.ToolBarButton();
      this.tbtnGetLatestVersion = new System.Windows.Forms.ToolBarButton();
      this.tbtnHistory = new System.Windows.Forms.ToolBarButton();
      this.tbtnLabel = new System.Windows.Forms.ToolBarButton();
      this.separator3 = new System.Windows.Forms.ToolBarButton();
      this.tbtnCheckOut = new System.Windows.Forms.ToolBarButton();
      this.tbtnCheckIn = new System.Windows.Forms.ToolBarButton();
      this.tbtnUndoCheckOut = new System.Windows.Forms.ToolBarButton();
      this.separator4 = new System.Windows.Forms.ToolBarButton();
      this.tbtnSettings = new System.Windows.Forms.ToolBarButton();
      this.tbImages = new System.Windows.Forms.ImageList(this.components);
      this.statusBar1 = new System.Windows.Forms.StatusBar();
      this.sbStatus = new System.Windows.Forms.StatusBarPanel();
      this.sbServer = new System.Windows.Forms.StatusBarPanel();
      this.sbStop = new System.Windows.Forms.StatusBarPanel();
      this.sbProgress = new System.Windows.Forms.StatusBarPanel();
      this.smallIcons = new System.Windows.Forms.ImageList(this.components);
      this.Progress = new System.Windows.Forms.ProgressBar();
      this.rtbMessageBox = new System.Windows.Forms.RichTextBox();
      this.contextMenu2 = new System.Windows.Forms.ContextMenu();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.menuItem8 = new System.Windows.Forms.MenuItem();
      this.menuItem10 = new System.Windows.Forms.MenuItem();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.WorkingFolderTree = new System.Windows.Forms.TreeView();
      this.contextMenu3 = new System.Windows.Forms.ContextMenu();
      this.itmView = new System.Windows.Forms.MenuItem();
      this.itmEdit = new System.Windows.Forms.MenuItem();
      this.menuItem11 = new System.Windows.Forms.MenuItem();
      this.itmAddToRepository = new System.Windows.Forms.MenuItem();
      this.menuItem13 = new System.Windows.Forms.MenuItem();
      this.itmDelete = new System.Windows.Forms.MenuItem();
      this.itmRecover = new System.Windows.Forms.MenuItem();
      this.itmRename = new System.Windows.Forms.MenuItem();
      this.menuItem22 = new System.Windows.Forms.MenuItem();
      this.itmHistory = new System.Windows.Forms.MenuItem();
      this.menuItem25 = new System.Windows.Forms.MenuItem();
      this.itmGetLatestVersion = new System.Windows.Forms.MenuItem();
      this.itmCheckOut = new System.Windows.Forms.MenuItem();
      this.itmCheckIn = new System.Windows.Forms.MenuItem();
      this.itmUndoCheckOut = new System.Windows.Forms.MenuItem();
      this.menuItem31 = new System.Windows.Forms.MenuItem();
      this.itmProperties = new System.Windows.Forms.MenuItem();
      this.splitter2 = new System.Windows.Forms.Splitter();
      this.CurrentFolderList = new System.Windows.Forms.ListView();
      this.clmnName = new System.Windows.Forms.ColumnHeader();
      this.clmnVersion = new System.Windows.Forms.ColumnHeader();
      this.clmnTimestamp = new System.Windows.Forms.ColumnHeader();
      this.clmnStatus = new System.Windows.Forms.ColumnHeader();
      this.pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
      this.refreshTimer = new System.Windows.Forms.Timer(this.components);
      this.listTimer = new System.Windows.Forms.Timer(this.components);
      this.timer = new System.Timers.Timer();
      this.openFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
      ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbServer)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbStop)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbProgress)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.menuItem1,
                                                                              this.menuItem2,
                                                                              this.menuItem3,
                                                                              this.menuItem5,
                                                                              this.menuItem6,
                                                                              this.menuItem7});
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 0;
      this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miSetWorkingFolder,
                                                                              this.menuItem9,
                                                                              this.miProperties,
                                                                              this.menuItem29,
                                                                              this.miExit});
      this.menuItem1.Text = "&File";
      // 
      // miSetWorkingFolder
      // 
      this.miSetWorkingFolder.Index = 0;
      this.miSetWorkingFolder.Text = "Set Working Folder...";
      this.miSetWorkingFolder.Click += new System.EventHandler(this.miSetWorkingFolder_Click);
      // 
      // menuItem9
      // 
      this.menuItem9.Index = 1;
      this.menuItem9.Text = "-";
      // 
      // miProperties
      // 
      this.miProperties.Enabled = false;
      this.miProperties.Index = 2;
      this.miProperties.Text = "Properties...";
      this.miProperties.Click += new System.EventHandler(this.miProperties_Click);
      // 
      // menuItem29
      // 
      this.menuItem29.Index = 3;
      this.menuItem29.Text = "-";
      // 
      // miExit
      // 
      this.miExit.Index = 4;
      this.miExit.Text = "E&xit";
      this.miExit.Click += new System.EventHandler(this.miExit_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 1;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miViewFile,
                                                                              this.miEditFile,
                                                                              this.menuItem16,
                                                                              this.miSelectAll,
                                                                              this.miInvertSelection});
      this.menuItem2.Text = "&Edit";
      // 
      // miViewFile
      // 
      this.miViewFile.Enabled = false;
      this.miViewFile.Index = 0;
      this.miViewFile.Text = "&View File";
      this.miViewFile.Click += new System.EventHandler(this.miViewFile_Click);
      // 
      // miEditFile
      // 
      this.miEditFile.Enabled = false;
      this.miEditFile.Index = 1;
      this.miEditFile.Text = "E&dit File";
      this.miEditFile.Click += new System.EventHandler(this.miEditFile_Click);
      // 
      // menuItem16
      // 
      this.menuItem16.Index = 2;
      this.menuItem16.Text = "-";
      // 
      // miSelectAll
      // 
      this.miSelectAll.Enabled = false;
      this.miSelectAll.Index = 3;
      this.miSelectAll.Text = "Select &All";
      this.miSelectAll.Click += new System.EventHandler(this.miSelectAll_Click);
      // 
      // miInvertSelection
      // 
      this.miInvertSelection.Enabled = false;
      this.miInvertSelection.Index = 4;
      this.miInvertSelection.Text = "&Invert Selection";
      this.miInvertSelection.Click += new System.EventHandler(this.miInvertSelection_Click);
      // 
      // menuItem3
      // 
      this.menuItem3.Index = 2;
      this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miRefresh,
                                                                              this.miUpOneLevel,
                                                                              this.menuItem21,
                                                                              this.miList,
                                                                              this.miDetails,
                                                                              this.menuItem66,
                                                                              this.miSort,
                                                                              this.miSearch,
                                                                              this.menuItem24,
                                                                              this.miFilter});
      this.menuItem3.Text = "&View";
      // 
      // miRefresh
      // 
      this.miRefresh.Enabled = false;
      this.miRefresh.Index = 0;
      this.miRefresh.Text = "&Refresh";
      this.miRefresh.Click += new System.EventHandler(this.miRefresh_Click);
      // 
      // miUpOneLevel
      // 
      this.miUpOneLevel.Enabled = false;
      this.miUpOneLevel.Index = 1;
      this.miUpOneLevel.Text = "Up One Level";
      this.miUpOneLevel.Click += new System.EventHandler(this.miUpOneLevel_Click);
      // 
      // menuItem21
      // 
      this.menuItem21.Index = 2;
      this.menuItem21.Text = "-";
      // 
      // miList
      // 
      this.miList.Index = 3;
      this.miList.RadioCheck = true;
      this.miList.Text = "List";
      this.miList.Click += new System.EventHandler(this.miList_Click);
      // 
      // miDetails
      // 
      this.miDetails.Checked = true;
      this.miDetails.Index = 4;
      this.miDetails.RadioCheck = true;
      this.miDetails.Text = "Details";
      this.miDetails.Click += new System.EventHandler(this.miDetails_Click);
      // 
      // menuItem66
      // 
      this.menuItem66.Index = 5;
      this.menuItem66.Text = "-";
      // 
      // miSort
      // 
      this.miSort.Enabled = false;
      this.miSort.Index = 6;
      this.miSort.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                           this.miSortByName,
                                                                           this.miSortByType,
                                                                           this.miSortByDate});
      this.miSort.Text = "Sort";
      // 
      // miSortByName
      // 
      this.miSortByName.Index = 0;
      this.miSortByName.RadioCheck = true;
      this.miSortByName.Text = "By Name";
      this.miSortByName.Click += new System.EventHandler(this.miSortByName_Click);
      // 
      // miSortByType
      // 
      this.miSortByType.Checked = true;
      this.miSortByType.Index = 1;
      this.miSortByType.RadioCheck = true;
      this.miSortByType.Text = "By Type";
      this.miSortByType.Click += new System.EventHandler(this.miSortByType_Click);
      // 
      // miSortByDate
      // 
      this.miSortByDate.Index = 2;
      this.miSortByDate.RadioCheck = true;
      this.miSortByDate.Text = "By Date";
      this.miSortByDate.Click += new System.EventHandler(this.miSortByDate_Click);
      // 
      // miSearch
      // 
      this.miSearch.Enabled = false;
      this.miSearch.Index = 7;
      this.miSearch.Text = "Search...";
      // 
      // menuItem24
      // 
      this.menuItem24.Index = 8;
      this.menuItem24.Text = "-";
      // 
      // miFilter
      // 
      this.miFilter.Enabled = false;
      this.miFilter.Index = 9;
      this.miFilter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                             this.miShowChanged,
                                                                             this.miShowCheckedOut,
                                                                             this.miShowRemoved,
                                                                             this.miShowMissed,
                                                                             this.miShowUnknown,
                                                                             this.miShowTheOthers});
      this.miFilter.Text = "File Filter";
      // 
      // miShowChanged
      // 
      this.miShowChanged.Checked = true;
      this.miShowChanged.Index = 0;
      this.miShowChanged.Text = "Show changed";
      this.miShowChanged.Click += new System.EventHandler(this.miShowChanged_Click);
      // 
      // miShowCheckedOut
      // 
      this.miShowCheckedOut.Checked = true;
      this.miShowCheckedOut.Index = 1;
      this.miShowCheckedOut.Text = "Show checked out";
      this.miShowCheckedOut.Click += new System.EventHandler(this.miShowCheckedOut_Click);
      // 
      // miShowRemoved
      // 
      this.miShowRemoved.Checked = true;
      this.miShowRemoved.Index = 2;
      this.miShowRemoved.Text = "Show deleted";
      this.miShowRemoved.Click += new System.EventHandler(this.miShowRemoved_Click);
      // 
      // miShowMissed
      // 
      this.miShowMissed.Checked = true;
      this.miShowMissed.Index = 3;
      this.miShowMissed.Text = "Show missing";
      this.miShowMissed.Click += new System.EventHandler(this.miShowMissed_Click);
      // 
      // miShowUnknown
      // 
      this.miShowUnknown.Checked = true;
      this.miShowUnknown.Index = 4;
      this.miShowUnknown.Text = "Show unknown";
      this.miShowUnknown.Click += new System.EventHandler(this.miShowUnknown_Click);
      // 
      // miShowTheOthers
      // 
      this.miShowTheOthers.Checked = true;
      this.miShowTheOthers.Index = 5;
      this.miShowTheOthers.Text = "Show the others";
      this.miShowTheOthers.Click += new System.EventHandler(this.miShowTheOthers_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 3;
      this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miLogin,
                                                                              this.miLogout,
                                                                              this.menuItem46,
                                                                              this.miCreateNewProject,
                                                                              this.miAddToRepository,
                                                                              this.menuItem50,
                                                                              this.miRepositoryDelete,
                                                                              this.miRecover,
                                                                              this.miRepositoryRename,
                                                                              this.miMoveToProject,
                                                                              this.miShare,
                                                                              this.miBranch,
                                                                              this.menuItem56,
                                                                              this.miHistory,
                                                                              this.menuItem58,
                                                                              this.miGetLatestVersion,
                                                                              this.miCheckOut,
                                                                              this.miCheckIn,
                                                                              this.miUndoCheckOut,
                                                                              this.menuItem63,
                                                                              this.miCreateLabel,
                                                                              this.miGetLabeledVersion});
      this.menuItem5.Text = "&Repository";
      // 
      // miLogin
      // 
      this.miLogin.Index = 0;
      this.miLogin.Text = "Login...";
      this.miLogin.Click += new System.EventHandler(this.miLogin_Click);
      // 
      // miLogout
      // 
      this.miLogout.Enabled = false;
      this.miLogout.Index = 1;
      this.miLogout.Text = "Logout";
      this.miLogout.Click += new System.EventHandler(this.miLogout_Click);
      // 
      // menuItem46
      // 
      this.menuItem46.Index = 2;
      this.menuItem46.Text = "-";
      // 
      // miCreateNewProject
      // 
      this.miCreateNewProject.Enabled = false;
      this.miCreateNewProject.Index = 3;
      this.miCreateNewProject.Text = "Create Project...";
      this.miCreateNewProject.Click += new System.EventHandler(this.miCreateNewProject_Click);
      // 
      // miAddToRepository
      // 
      this.miAddToRepository.Enabled = false;
      this.miAddToRepository.Index = 4;
      this.miAddToRepository.Text = "Add To Repository...";
      this.miAddToRepository.Click += new System.EventHandler(this.miAddToRepository_Click);
      // 
      // menuItem50
      // 
      this.menuItem50.Index = 5;
      this.menuItem50.Text = "-";
      // 
      // miRepositoryDelete
      // 
      this.miRepositoryDelete.Enabled = false;
      this.miRepositoryDelete.Index = 6;
      this.miRepositoryDelete.Text = "Delete";
      this.miRepositoryDelete.Click += new System.EventHandler(this.miRepositoryDelete_Click);
      // 
      // miRecover
      // 
      this.miRecover.Enabled = false;
      this.miRecover.Index = 7;
      this.miRecover.Text = "Recover";
      this.miRecover.Click += new System.EventHandler(this.miRecover_Click);
      // 
      // miRepositoryRename
      // 
      this.miRepositoryRename.Enabled = false;
      this.miRepositoryRename.Index = 8;
      this.miRepositoryRename.Text = "Rename";
      this.miRepositoryRename.Visible = false;
      this.miRepositoryRename.Click += new System.EventHandler(this.miRepositoryRename_Click);
      // 
      // miMoveToProject
      // 
      this.miMoveToProject.Enabled = false;
      this.miMoveToProject.Index = 9;
      this.miMoveToProject.Text = "Move To Project...";
      this.miMoveToProject.Click += new System.EventHandler(this.miMoveToProject_Click);
      // 
      // miShare
      // 
      this.miShare.Enabled = false;
      this.miShare.Index = 10;
      this.miShare.Text = "Share...";
      this.miShare.Click += new System.EventHandler(this.miShare_Click);
      // 
      // miBranch
      // 
      this.miBranch.Enabled = false;
      this.miBranch.Index = 11;
      this.miBranch.Text = "Branch";
      this.miBranch.Click += new System.EventHandler(this.miBranch_Click);
      // 
      // menuItem56
      // 
      this.menuItem56.Index = 12;
      this.menuItem56.Text = "-";
      // 
      // miHistory
      // 
      this.miHistory.Enabled = false;
      this.miHistory.Index = 13;
      this.miHistory.Text = "History...";
      this.miHistory.Click += new System.EventHandler(this.miHistory_Click);
      // 
      // menuItem58
      // 
      this.menuItem58.Index = 14;
      this.menuItem58.Text = "-";
      // 
      // miGetLatestVersion
      // 
      this.miGetLatestVersion.Enabled = false;
      this.miGetLatestVersion.Index = 15;
      this.miGetLatestVersion.Text = "Get Latest Version";
      this.miGetLatestVersion.Click += new System.EventHandler(this.miGetLatestVersion_Click);
      // 
      // miCheckOut
      // 
      this.miCheckOut.Enabled = false;
      this.miCheckOut.Index = 16;
      this.miCheckOut.Text = "Check Out...";
      this.miCheckOut.Click += new System.EventHandler(this.miCheckOut_Click);
      // 
      // miCheckIn
      // 
      this.miCheckIn.Enabled = false;
      this.miCheckIn.Index = 17;
      this.miCheckIn.Text = "Check In...";
      this.miCheckIn.Click += new System.EventHandler(this.miCheckIn_Click);
      // 
      // miUndoCheckOut
      // 
      this.miUndoCheckOut.Enabled = false;
      this.miUndoCheckOut.Index = 18;
      this.miUndoCheckOut.Text = "Undo Check Out";
      this.miUndoCheckOut.Click += new System.EventHandler(this.miUndoCheckOut_Click);
      // 
      // menuItem63
      // 
      this.menuItem63.Index = 19;
      this.menuItem63.Text = "-";
      // 
      // miCreateLabel
      // 
      this.miCreateLabel.Enabled = false;
      this.miCreateLabel.Index = 20;
      this.miCreateLabel.Text = "Create Label...";
      this.miCreateLabel.Click += new System.EventHandler(this.miCreateLabel_Click);
      // 
      // miGetLabeledVersion
      // 
      this.miGetLabeledVersion.Enabled = false;
      this.miGetLabeledVersion.Index = 21;
      this.miGetLabeledVersion.Text = "Get Labeled Version...";
      this.miGetLabeledVersion.Click += new System.EventHandler(this.miGetLabeledVersion_Click);
      // 
      // menuItem6
      // 
      this.menuItem6.Index = 4;
      this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miSettings});
      this.menuItem6.Text = "&Tools";
      // 
      // miSettings
      // 
      this.miSettings.Index = 0;
      this.miSettings.Text = "Settings...";
      this.miSettings.Click += new System.EventHandler(this.miSettings_Click);
      // 
      // menuItem7
      // 
      this.menuItem7.Index = 5;
      this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                              this.miAbout});
      this.menuItem7.Text = "&Help";
      // 
      // miAbout
      // 
      this.miAbout.Index = 0;
      this.miAbout.Text = "About";
      this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
      // 
      // tbMain
      // 
      this.tbMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.tbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                              this.tbtnSetWorkingFolder,
                                                                              this.tbtnUpLevel,
                                                                              this.tbtnRefresh,
                                                                              this.tbtnSearch,
                                                                              this.tbtnView,
                                                                              this.tbtnEdit,
                                                                              this.separator1,
                                                                              this.tbtnLogin,
                                                                              this.tbtnAdd,
                                                                              this.tbtnDeleteFrom,
                                                                              this.tbtnShare,
                                                                              this.tbtnBranch,
                                                                              this.separator2,
                                                                              this.tbtnGetLatestVersion,
                                                                              this.tbtnHistory,
                                                                              this.tbtnLabel,
                                                                              this.separator3,
                                                                              this.tbtnCheckOut,
                                                                              this.tbtnCheckIn,
                                                                              this.tbtnUndoCheckOut,
                                                                              this.separator4,
                                                                              this.tbtnSettings});
      this.tbMain.ButtonSize = new System.Drawing.Size(26, 24);
      this.tbMain.DropDownArrows = true;
      this.tbMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
      this.tbMain.ImageList = this.tbImages;
      this.tbMain.Location = new System.Drawing.Point(0, 0);
      this.tbMain.Name = "tbMain";
      this.tbMain.ShowToolTips = true;
      this.tbMain.Size = new System.Drawing.Size(672, 36);
      this.tbMain.TabIndex = 0;
      this.tbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbMain_ButtonClick);
      // 
      // tbImages
      // 
      this.tbImages.ImageSize = new System.Drawing.Size(24, 24);
      this.tbImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tbImages.ImageStream")));
      this.tbImages.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // tbtnSetWorkingFolder
      // 
      this.tbtnSetWorkingFolder.ImageIndex = 6;
      this.tbtnSetWorkingFolder.ToolTipText = "Set working folder...";
      // 
      // tbtnUpLevel
      // 
      this.tbtnUpLevel.Enabled = false;
      this.tbtnUpLevel.ImageIndex = 15;
      this.tbtnUpLevel.ToolTipText = "Up one level";
      // 
      // tbtnRefresh
      // 
      this.tbtnRefresh.Enabled = false;
      this.tbtnRefresh.ImageIndex = 10;
      this.tbtnRefresh.ToolTipText = "Refresh view";
      // 
      // tbtnSearch
      // 
      this.tbtnSearch.Enabled = false;
      this.tbtnSearch.ImageIndex = 11;
      this.tbtnSearch.ToolTipText = "Search";
      // 
      // tbtnView
      // 
      this.tbtnView.Enabled = false;
      this.tbtnView.ImageIndex = 16;
      this.tbtnView.ToolTipText = "View";
      // 
      // tbtnEdit
      // 
      this.tbtnEdit.Enabled = false;
      this.tbtnEdit.ImageIndex = 5;
      this.tbtnEdit.ToolTipText = "Edit";
      // 
      // separator1
      // 
      this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbtnLogin
      // 
      this.tbtnLogin.ImageIndex = 17;
      this.tbtnLogin.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
      this.tbtnLogin.ToolTipText = "Login/Logout";
      // 
      // tbtnAdd
      // 
      this.tbtnAdd.DropDownMenu = this.contextMenu1;
      this.tbtnAdd.Enabled = false;
      this.tbtnAdd.ImageIndex = 0;
      this.tbtnAdd.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
      this.tbtnAdd.ToolTipText = "Create new project in or add selection to the repository";
      // 
      // contextMenu1
      // 
      this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.cmiCreateNewProject,
                                                                                  this.menuItem75,
                                                                                  this.cmiAddToRepository});
      // 
      // cmiCreateNewProject
      // 
      this.cmiCreateNewProject.Index = 0;
      this.cmiCreateNewProject.Text = "Create New Project...";
      this.cmiCreateNewProject.Click += new System.EventHandler(this.miCreateNewProject_Click);
      // 
      // menuItem75
      // 
      this.menuItem75.Index = 1;
      this.menuItem75.Text = "-";
      // 
      // cmiAddToRepository
      // 
      this.cmiAddToRepository.Index = 2;
      this.cmiAddToRepository.Text = "Add To Repository...";
      this.cmiAddToRepository.Click += new System.EventHandler(this.miAddToRepository_Click);
      // 
      // tbtnDeleteFrom
      // 
      this.tbtnDeleteFrom.Enabled = false;
      this.tbtnDeleteFrom.ImageIndex = 4;
      this.tbtnDeleteFrom.ToolTipText = "Delete selection from the repository";
      // 
      // tbtnShare
      // 
      this.tbtnShare.Enabled = false;
      this.tbtnShare.ImageIndex = 13;
      this.tbtnShare.ToolTipText = "Share files/projects";
      // 
      // tbtnBranch
      // 
      this.tbtnBranch.Enabled = false;
      this.tbtnBranch.ImageIndex = 1;
      this.tbtnBranch.ToolTipText = "Create a branch";
      // 
      // separator2
      // 
      this.separator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbtnGetLatestVersion
      // 
      this.tbtnGetLatestVersion.Enabled = false;
      this.tbtnGetLatestVersion.ImageIndex = 7;
      this.tbtnGetLatestVersion.ToolTipText = "Get the latest version";
      // 
      // tbtnHistory
      // 
      this.tbtnHistory.Enabled = false;
      this.tbtnHistory.ImageIndex = 8;
      this.tbtnHistory.ToolTipText = "Show history";
      // 
      // tbtnLabel
      // 
      this.tbtnLabel.Enabled = false;
      this.tbtnLabel.ImageIndex = 9;
      this.tbtnLabel.ToolTipText = "Create label (tag)";
      // 
      // separator3
      // 
      this.separator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbtnCheckOut
      // 
      this.tbtnCheckOut.Enabled = false;
      this.tbtnCheckOut.ImageIndex = 3;
      this.tbtnCheckOut.ToolTipText = "Check out";
      // 
      // tbtnCheckIn
      // 
      this.tbtnCheckIn.Enabled = false;
      this.tbtnCheckIn.ImageIndex = 2;
      this.tbtnCheckIn.ToolTipText = "Check In (Commit changes)";
      // 
      // tbtnUndoCheckOut
      // 
      this.tbtnUndoCheckOut.Enabled = false;
      this.tbtnUndoCheckOut.ImageIndex = 14;
      this.tbtnUndoCheckOut.ToolTipText = "Undo check out (rollback)";
      // 
      // separator4
      // 
      this.separator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbtnSettings
      // 
      this.tbtnSettings.ImageIndex = 12;
      this.tbtnSettings.ToolTipText = "Settings";
      // 
      // statusBar1
      // 
      this.statusBar1.Location = new System.Drawing.Point(0, 367);
      this.statusBar1.Name = "statusBar1";
      this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                   this.sbStatus,
                                                                                   this.sbServer,
                                                                                   this.sbStop,
                                                                                   this.sbProgress});
      this.statusBar1.ShowPanels = true;
      this.statusBar1.Size = new System.Drawing.Size(672, 23);
      this.statusBar1.TabIndex = 1;
      this.statusBar1.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBar1_PanelClick);
      this.statusBar1.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar1_DrawItem);
      // 
      // sbStatus
      // 
      this.sbStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
      this.sbStatus.Text = "Ready";
      this.sbStatus.Width = 241;
      // 
      // sbServer
      // 
      this.sbServer.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
      this.sbServer.Width = 241;
      // 
      // sbStop
      // 
      this.sbStop.Icon = ((System.Drawing.Icon)(resources.GetObject("sbStop.Icon")));
      this.sbStop.MinWidth = 0;
      this.sbStop.Width = 24;
      // 
      // sbProgress
      // 
      this.sbProgress.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
      this.sbProgress.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
      this.sbProgress.Width = 150;
      // 
      // smallIcons
      // 
      this.smallIcons.ImageSize = new System.Drawing.Size(16, 16);
      this.smallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIcons.ImageStream")));
      this.smallIcons.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // Progress
      // 
      this.Progress.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.Progress.Location = new System.Drawing.Point(324, 296);
      this.Progress.Maximum = 3000;
      this.Progress.Name = "Progress";
      this.Progress.Size = new System.Drawing.Size(322, 22);
      this.Progress.Step = 1;
      this.Progress.TabIndex = 2;
      this.Progress.Visible = false;
      // 
      // rtbMessageBox
      // 
      this.rtbMessageBox.AutoSize = true;
      this.rtbMessageBox.CausesValidation = false;
      this.rtbMessageBox.ContextMenu = this.contextMenu2;
      this.rtbMessageBox.DetectUrls = false;
      this.rtbMessageBox.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.rtbMessageBox.Location = new System.Drawing.Point(0, 208);
      this.rtbMessageBox.Name = "rtbMessageBox";
      this.rtbMessageBox.ReadOnly = true;
      this.rtbMessageBox.Size = new System.Drawing.Size(672, 159);
      this.rtbMessageBox.TabIndex = 3;
      this.rtbMessageBox.Text = "";
      // 
      // contextMenu2
      // 
      this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuItem4,
                                                                                  this.menuItem8,
                                                                                  this.menuItem10});
      // 
      // menuItem4
      // 
      this.menuItem4.Index = 0;
      this.menuItem4.Text = "Select All";
      this.menuItem4.Click += new System.EventHandler (this.menuItem4_Select);
      // 
      // menuItem8
      // 
      this.menuItem8.Index = 1;
      this.menuItem8.Text = "Copy";
      this.menuItem8.Click += new System.EventHandler (this.menuItem8_Select);
      // 
      // menuItem10
      // 
      this.menuItem10.Index = 2;
      this.menuItem10.Text = "Clear All";
      this.menuItem10.Click += new System.EventHandler (this.menuItem10_Select);
      // 
      // splitter1
      // 
      this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.splitter1.Location = new System.Drawing.Point(0, 205);
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size(672, 3);
      this.splitter1.TabIndex = 4;
      this.splitter1.TabStop = false;
      // 
      // WorkingFolderTree
      // 
      this.WorkingFolderTree.ContextMenu = this.contextMenu3;
      this.WorkingFolderTree.Dock = System.Windows.Forms.DockStyle.Left;
      this.WorkingFolderTree.HideSelection = false;
      this.WorkingFolderTree.ImageIndex = 7;
      this.WorkingFolderTree.ImageList = this.smallIcons;
      this.WorkingFolderTree.Location = new System.Drawing.Point(0, 36);
      this.WorkingFolderTree.Name = "WorkingFolderTree";
      this.WorkingFolderTree.PathSeparator = "/";
      this.WorkingFolderTree.Size = new System.Drawing.Size(266, 169);
      this.WorkingFolderTree.TabIndex = 5;
      this.WorkingFolderTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.WorkingFolderTree_AfterSelect);
      this.WorkingFolderTree.Enter += new System.EventHandler(this.WorkingFolderTree_Enter);
      // 
      // contextMenu3
      // 
      this.contextMenu3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.itmView,
                                                                                  this.itmEdit,
                                                                                  this.menuItem11,
                                                                                  this.itmAddToRepository,
                                                                                  this.menuItem13,
                                                                                  this.itmDelete,
                                                                                  this.itmRecover,
                                                                                  this.itmRename,
                                                                                  this.menuItem22,
                                                                                  this.itmHistory,
                                                                                  this.menuItem25,
                                                                                  this.itmGetLatestVersion,
                                                                                  this.itmCheckOut,
                                                                                  this.itmCheckIn,
                                                                                  this.itmUndoCheckOut,
                                                                                  this.menuItem31,
                                                                                  this.itmProperties});
      this.contextMenu3.Popup += new System.EventHandler(this.contextMenu3_Popup);
      // 
      // itmView
      // 
      this.itmView.Enabled = false;
      this.itmView.Index = 0;
      this.itmView.Text = "View...";
      this.itmView.Click += new System.EventHandler(this.miViewFile_Click);
      // 
      // itmEdit
      // 
      this.itmEdit.Enabled = false;
      this.itmEdit.Index = 1;
      this.itmEdit.Text = "Edit...";
      this.itmEdit.Click += new System.EventHandler(this.miEditFile_Click);
      // 
      // menuItem11
      // 
      this.menuItem11.Index = 2;
      this.menuItem11.Text = "-";
      // 
      // itmAddToRepository
      // 
      this.itmAddToRepository.Enabled = false;
      this.itmAddToRepository.Index = 3;
      this.itmAddToRepository.Text = "Add To Repository...";
      this.itmAddToRepository.Click += new System.EventHandler(this.miAddToRepository_Click);
      // 
      // menuItem13
      // 
      this.menuItem13.Index = 4;
      this.menuItem13.Text = "-";
      // 
      // itmDelete
      // 
      this.itmDelete.Enabled = false;
      this.itmDelete.Index = 5;
      this.itmDelete.Text = "Delete";
      this.itmDelete.Click += new System.EventHandler(this.miRepositoryDelete_Click);
      // 
      // itmRecover
      // 
      this.itmRecover.Enabled = false;
      this.itmRecover.Index = 6;
      this.itmRecover.Text = "Recover";
      this.itmRecover.Click += new System.EventHandler(this.miRecover_Click);
      // 
      // itmRename
      // 
      this.itmRename.Enabled = false;
      this.itmRename.Index = 7;
      this.itmRename.Text = "Rename";
      this.itmRename.Visible = false;
      this.itmRename.Click += new System.EventHandler(this.miRepositoryRename_Click);
      // 
      // menuItem22
      // 
      this.menuItem22.Index = 8;
      this.menuItem22.Text = "-";
      // 
      // itmHistory
      // 
      this.itmHistory.Enabled = false;
      this.itmHistory.Index = 9;
      this.itmHistory.Text = "History...";
      this.itmHistory.Click += new System.EventHandler(this.miHistory_Click);
      // 
      // menuItem25
      // 
      this.menuItem25.Index = 10;
      this.menuItem25.Text = "-";
      // 
      // itmGetLatestVersion
      // 
      this.itmGetLatestVersion.Enabled = false;
      this.itmGetLatestVersion.Index = 11;
      this.itmGetLatestVersion.Text = "Get Latest Version";
      this.itmGetLatestVersion.Click += new System.EventHandler(this.miGetLatestVersion_Click);
      // 
      // itmCheckOut
      // 
      this.itmCheckOut.Enabled = false;
      this.itmCheckOut.Index = 12;
      this.itmCheckOut.Text = "Check Out...";
      this.itmCheckOut.Click += new System.EventHandler(this.miCheckOut_Click);
      // 
      // itmCheckIn
      // 
      this.itmCheckIn.Enabled = false;
      this.itmCheckIn.Index = 13;
      this.itmCheckIn.Text = "Check In...";
      this.itmCheckIn.Click += new System.EventHandler(this.miCheckIn_Click);
      // 
      // itmUndoCheckOut
      // 
      this.itmUndoCheckOut.Enabled = false;
      this.itmUndoCheckOut.Index = 14;
      this.itmUndoCheckOut.Text = "Undo Check Out";
      this.itmUndoCheckOut.Click += new System.EventHandler(this.miUndoCheckOut_Click);
      // 
      // menuItem31
      // 
      this.menuItem31.Index = 15;
      this.menuItem31.Text = "-";
      // 
      // itmProperties
      // 
      this.itmProperties.Enabled = false;
      this.itmProperties.Index = 16;
      this.itmProperties.Text = "Properties...";
      this.itmProperties.Click += new System.EventHandler(this.miProperties_Click);
      // 
      // splitter2
      // 
      this.splitter2.Location = new System.Drawing.Point(266, 36);
      this.splitter2.Name = "splitter2";
      this.splitter2.Size = new System.Drawing.Size(3, 169);
      this.splitter2.TabIndex = 6;
      this.splitter2.TabStop = false;
      // 
      // CurrentFolderList
      // 
      this.CurrentFolderList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                        this.clmnName,
                                                                                        this.clmnVersion,
                                                                                        this.clmnTimestamp,
                                                                                        this.clmnStatus});
      this.CurrentFolderList.ContextMenu = this.contextMenu3;
      this.CurrentFolderList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.CurrentFolderList.FullRowSelect = true;
      this.CurrentFolderList.GridLines = true;
      this.CurrentFolderList.HideSelection = false;
      this.CurrentFolderList.Location = new System.Drawing.Point(269, 36);
      this.CurrentFolderList.Name = "CurrentFolderList";
      this.CurrentFolderList.Size = new System.Drawing.Size(403, 169);
      this.CurrentFolderList.SmallImageList = this.smallIcons;
      this.CurrentFolderList.StateImageList = this.smallIcons;
      this.CurrentFolderList.TabIndex = 7;
      this.CurrentFolderList.View = System.Windows.Forms.View.Details;
      this.CurrentFolderList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CurrentFolderList_KeyDown);
      this.CurrentFolderList.DoubleClick += new System.EventHandler(this.CurrentFolderList_DoubleClick);
      this.CurrentFolderList.Enter += new System.EventHandler(this.CurrentFolderList_SelectedIndexChanged);
      this.CurrentFolderList.SelectedIndexChanged += new System.EventHandler(this.CurrentFolderList_SelectedIndexChanged);
      // 
      // clmnName
      // 
      this.clmnName.Text = "Name";
      this.clmnName.Width = 200;
      // 
      // clmnVersion
      // 
      this.clmnVersion.Text = "Version";
      // 
      // clmnTimestamp
      // 
      this.clmnTimestamp.Text = "Timestamp";
      this.clmnTimestamp.Width = 150;
      // 
      // clmnStatus
      // 
      this.clmnStatus.Text = "Status";
      this.clmnStatus.Width = 200;
      // 
      // refreshTimer
      // 
      this.refreshTimer.Interval = 300000;
      this.refreshTimer.Tick += new System.EventHandler(this.miRefresh_Click);
      // 
      // listTimer
      // 
      this.listTimer.Interval = 500;
      this.listTimer.Tick += new System.EventHandler(this.listTimer_Tick);
      // 
      // timer
      // 
      this.timer.AutoReset = false;
      this.timer.SynchronizingObject = this;
      this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
      // 
      // openFolderDialog
      // 
      this.openFolderDialog.Description = "Select Root Working Folder";
      // 
      // MainForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(672, 390);
      this.Controls.Add(this.CurrentFolderList);
      this.Controls.Add(this.splitter2);
      this.Controls.Add(this.WorkingFolderTree);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.rtbMessageBox);
      this.Controls.Add(this.Progress);
      this.Controls.Add(this.statusBar1);
      this.Controls.Add(this.tbMain);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu1;
      this.MinimumSize = new System.Drawing.Size(630, 350);
      this.Name = "MainForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Repository Explorer";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
      this.Load += new System.EventHandler(this.MainForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbServer)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbStop)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbProgress)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
      try
      {
        // The form is built before the arguments are read, so loginUser can be set on it before
        // Application.Run raises Load.
        MainForm form = new MainForm();

        // At least three arguments are needed to pre-fill a login. The order is server, user,
        // password, then an optional database (4th) and working folder (5th). The working folder
        // needs all five arguments present. An empty password is taken from SYBETOR_PASSWORD, in
        // which SccGUI.RunExplorer hands it on.
        if ( (null != args) && (2 < args.Length) )
        {
          form.loginUser = new User();
          form.loginUser.Server = args[0];
          form.loginUser.Name = args[1];
          // Concatenating with "" turns a missing environment variable (null) into an empty
          // password rather than null.
          form.loginUser.Password = args[2].Length > 0 ? args[2] : "" + Environment.GetEnvironmentVariable("SYBETOR_PASSWORD");
          if (4 < args.Length)
            form.loginUser.WorkingFolder = args[4];
          if (3 < args.Length)
            form.loginUser.Database = args[3];
        }

        // Any exception escaping the form, including a failed startup, is shown before the
        // process exits.
        Application.Run(form);
      }
      catch(Exception e)
      {
        // Only the exception's message is shown; the stack trace is not.
        MessageBox.Show(e.Message, "Repository Explorer");
      }
    }
    #region debug
    /// <summary>
    /// Conditional("DEBUG") removes every call to this method from builds without the DEBUG symbol.
    /// In debug builds, the text goes to an attached debugger through Debugger.Log.
    /// </summary>
    [Conditional("DEBUG")]
    private static void ErrorLog(Exception e)
    {
      System.Diagnostics.Debugger.Log(
        1, "ERROR", String.Format("[ERROR][{0}] {1}\n", DateTime.Now.ToString(), e.ToString())
        );
    }

    #endregion
    #region CommandQueue handlers
    /// <summary>
    /// Writes the "in progress" log line that EndProgress later completes, and starts the timeout
    /// timer.
    /// </summary>
    private void CommandStartHandler(object sender, CommandQueueEventArgs e)
    {
      String progressMessage;
      // CurrentCommand identifies which Command is starting, by its Name, and the entries it will
      // act on.
      QCommand command = e.CurrentCommand;

      // A list command carries exactly one entry, the folder being listed. Auto-refresh is paused
      // so a timer tick cannot queue a second list while this one runs. CommandFinishHandler
      // restarts it.
      if (cmdList.Name == command.Command.Name)
      {
        // Posted: the timer belongs to the UI thread, and this handler runs on the queue's worker.
        if (config.MainForm.AutoRefreshList)
          BeginInvoke(new MethodInvoker(refreshTimer.Stop));

        // Entries[0] is written through its ToString, inside quotes, so the log shows which folder
        // is being listed.
        progressMessage = String.Format(
          "[{0}] list of \"{1}\": in progress...\n"
          , DateTime.Now.ToString("G")
          , command.Entries[0]
          );
      }
      else
        progressMessage = String.Format(
          "[{0}] {1}: in progress...\n"
          , DateTime.Now.ToString("G")
          , command.Command.Name
          );
			
      // StartProgress posts itself to the UI thread when called from the queue's worker, so this
      // handler does not touch controls directly.
      StartProgress(progressMessage);
    }

    /// <summary>
    /// Attached to commands.OnError in the constructor.
    /// </summary>
    private void ErrorHandler(object sender, CommandQueueEventArgs e)
    {
      // Errors take the normal finish path, so the log line is completed and the view is refreshed
      // the same way as on success.
      CommandFinishHandler(sender, e);
    }

    /// <summary>
    /// Completes the log line, then refreshes the views according to which command finished.
    /// </summary>
    private void CommandFinishHandler(object sender, CommandQueueEventArgs e)
    {
      // Extend progress message with a result:

      Exception exception = e.Error;

      // A failed command completes its log line either with the full exception (type, message and
      // stack) when ShowErrorDetails is on, or with a trimmed message.
      if (null != exception)
      {
        if (config.MainForm.ShowErrorDetails)
          EndProgress(exception.ToString());
        else
        {
          // Only one level of InnerException is unwrapped. A deeper chain keeps the message of the
          // first inner exception.
          if (null != exception.InnerException)
            exception = exception.InnerException;

          string messageStart = ": ";
          string messageEnd = "  at ";
          string message = exception.Message;

          // -1 when the message has no ": ", in which case the loop is skipped and the whole
          // message is logged.
          int startIndex = message.IndexOf(messageStart);

          // Keeps the text after the last ": " and cuts it at the first "  at ". For example, "A:
          // B: locked  at X" becomes "B: locked" on the first pass and "locked" on the second.
          // endIndex is searched again in the shortened message on each pass.
          while (startIndex != -1)
          {
            startIndex += messageStart.Length;
            int endIndex = message.IndexOf(messageEnd);
            if (endIndex != -1)
              message = message.Substring(startIndex, endIndex - startIndex);
            else
              message = message.Substring(startIndex);

            startIndex = message.IndexOf(messageStart);
          }

          // EndProgress rewrites the latest ": in progress..." marker with this text.
          EndProgress(message);
        }
      }
      else
        EndProgress(null);

      // Handle command finish:

      QCommand command = e.CurrentCommand;

      // List results go straight to the tree and the list. Delete, destroy and add pass null to
      // UpdateList, which drops the child names so deleted or new names are fetched from the
      // server. Any other command passes its entries, so a single entry is re-listed in place and
      // several entries force a fetch.
      if (cmdList.Name == command.Command.Name)
      {
        // The finish event can come from the queue's worker thread, so tree and list updates are
        // posted to the UI thread through the delegates created in the constructor; posted, so a
        // worker that the UI thread stops and joins is never left waiting for it.
        WorkingFolderTree.BeginInvoke(
          updateTreeView, new object[] {command.Entries[0], e.Entries}
        );
      
        // With no selected node there is no folder to show. The tree is still updated above so the
        // root can appear.
        if (null != (WorkingFolderTree.SelectedNode))
          CurrentFolderList.BeginInvoke(updateListView, new object[] {e.Entries});

        // Posted for the same reason as the Stop in CommandStartHandler: refreshTimer is a
        // UI-thread timer and this handler runs on the queue's worker.
        if (config.MainForm.AutoRefreshList)
          BeginInvoke(new MethodInvoker(refreshTimer.Start));
      }
      else if (cmdDelete.Name == command.Command.Name || cmdDestroy.Name == command.Command.Name || cmdAdd.Name == command.Command.Name)
        UpdateList(null);
      else
        UpdateList(e.Entries);
    }

    /// <summary>
    /// Re-lists a single entry so its row and cached children reflect the command just run on it.
    /// </summary>
    private void UpdateEntry(Entry entry)
    {
      // A one-item list sends UpdateList down its single-entry path, the recursive re-list.
      ArrayList entries = new ArrayList();

      entries.Add(entry);
      UpdateList(entries);
    }

    /// <summary>
    /// Adjusts the selected folder's child names, then redraws the list at once. It runs on the
    /// calling thread, which can be the queue's worker or the edit thread; listTimer_Tick passes
    /// itself to the UI thread.
    /// </summary>
    private void UpdateList(ArrayList entries)
    {
      if (null != WorkingFolderTree.SelectedNode)
      {
        EntryLink tag = (EntryLink)WorkingFolderTree.SelectedNode.Tag;

        // One entry is re-listed recursively and merged into the cache and the child names. Zero
        // or several entries (or null) instead drop the child names, which forces a full fetch.
        if ((null == entries) || (1 != entries.Count))
          tag.Clear();
        else
        { 
          // This list runs on the calling thread rather than through the command queue, so the
          // caller waits for the server's answer.
          ArrayList children = cmdList.Execute(
            entries[0] as Entry, CommandOptions.Recursive
            );

          // Cached before the names are recorded, so listTimer_Tick finds an entry for every child
          // name added below and can serve the folder from the cache.
          entryCache.Add(children);

          // A recursive listing includes the folder itself, which must not become its own child.
          foreach(Entry child in children)
            if (!child.Equals(tag.Entry))
              tag.Add(child.Name);
        }
      }

      // Called directly rather than by restarting listTimer, so the list is rebuilt right away
      // from the cache or a queued list command.
      listTimer_Tick(null, null);
    }

    /// <summary>
    /// Handler for commands.OnFetchEntries, called as entries arrive. List batches feed the cache
    /// and the selected folder's child names. Batches from the commands named below write one log
    /// line per item.
    /// </summary>
    private bool FetchEntries(Command command, IEntry[] entries, int total)
    {
      // Returning true with nothing fetched keeps the queue going. The return value is true on
      // every path.
      if (null == entries)
        return true;

      // The cases are matched against literal strings, so they must equal the Name of the
      // corresponding Command objects to be reached.
      switch(command.Name)
      {
      case "list":
        // Fetched entries are cached even when no folder is selected, so the first view after
        // selection can use them.
        entryCache.Add(entries);

        if (null == WorkingFolderTree.SelectedNode)
          break;

        EntryLink tag = (EntryLink)WorkingFolderTree.SelectedNode.Tag;

        foreach(IEntry fetchEntry in entries)
        {
          // The cast expects the queue to hand back Entry objects behind the IEntry interface.
          Entry entry = (Entry)fetchEntry;
          if (!entry.Equals(tag.Entry))
            tag.Add(entry.Name);
        }

        break;

      // Commands whose names are not listed here write no per-item lines; only their in-progress
      // line and its result appear.
      case "get":
      case "get label":
      case "check in":
      case "check out":
      case "undo check out":
      case "add":

        // Per-item lines go straight into the log under the command's "in progress" line. That
        // line is the one EndProgress rewrites later.
        if (null != entries)
          foreach(IEntry fetchEntry in entries)
          {
            Entry entry = (Entry)fetchEntry;

            string message = String.Format("  {0}: {1}\n", command.Name, entry.Path);
            // BeginInvoke posts AppendText to the UI thread and returns at once, so the queue's
            // worker does not wait for the log to update.
            rtbMessageBox.BeginInvoke(new ProgressCallback(rtbMessageBox.AppendText), new object[] {message});
          }

        break;
      }

      return true;
    }

    private void statusBar1_PanelClick(object sender, StatusBarPanelClickEventArgs e)
    {
      // sbStop's style doubles as the busy flag. StartProgress sets Text (clickable stop) and
      // EndProgress sets OwnerDraw (idle). Clicking while idle does nothing.
      if ((e.StatusBarPanel == sbStop) && (StatusBarPanelStyle.Text == sbStop.Style))
      {
        // The queue is told to stop first. The log line is then completed with the cancel text,
        // which also returns the stop panel to idle.
        commands.Stop();
        EndProgress("Operation canceled by user");
      }
    }

    /// <summary>
    /// The timer's SynchronizingObject is the form, so this runs on the UI thread and can touch
    /// Progress and sbStop directly.
    /// </summary>
    private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // AutoReset is false, so each tick re-arms the timer by hand. Stopping first and checking
      // the style keeps a tick that lands after EndProgress from restarting it.
      timer.Stop();

      if (sbStop.Style != StatusBarPanelStyle.Text)
        return;

      // Each tick adds Step (1). Reaching Maximum means about the configured connection timeout
      // has passed since StartProgress.
      if (Progress.Value < Progress.Maximum)
      {
        Progress.PerformStep();
        timer.Start();
      }
      else
      {
        // A timeout is handled like a user cancel: the queue is stopped and the line is completed,
        // with a different text.
        commands.Stop();
        EndProgress("Timeout reached");
      }
    }

    private void StartProgress(string message)
    {
      // Controls are written on the UI thread: under Mono, a control written from another thread
      // can wait forever on the display. The call is posted, so a worker that the UI thread stops
      // and joins is never left waiting for it.
      if (InvokeRequired)
      {
        BeginInvoke(new ProgressCallback(StartProgress), new object[] {message});
        return;
      }

      // Login and Logout call this from a thread-pool thread; their log writes are posted above, and
      // serialised on the text box object.
      lock (rtbMessageBox)
      {
        rtbMessageBox.AppendText(message);
      }
      // Marks the busy state that statusBar1_PanelClick and timer_Elapsed check.
      sbStop.Style = StatusBarPanelStyle.Text;

      // Ticks are 100 ns units. EndProgress divides the difference by TicksPerSecond.
      startTime = DateTime.Now.Ticks;
      // The bar counts up from the value the last EndProgress reset to 0, or from its initial 0.
      timer.Start();
    }

    /// <summary>
    /// Completes the most recent pending log line with result, or with the elapsed time when result
    /// is null or empty, and returns the stop panel and progress bar to idle. It can be reached
    /// from the UI thread, the queue's worker and the login and logout threads.
    /// </summary>
    private void EndProgress(string result)
    {
      if (InvokeRequired)
      {
        BeginInvoke(new ProgressCallback(EndProgress), new object[] {result});
        return;
      }

      // The timer is stopped before the style changes. An Elapsed that is already queued then sees
      // OwnerDraw and returns without re-arming.
      timer.Stop();
      sbStop.Style = StatusBarPanelStyle.OwnerDraw;
      Progress.Value = 0;

      // Integer division gives whole seconds, truncated: 25,000,000 ticks shows as "Done (2 sec.)".
      if ((null == result) || (result.Length == 0))
        result = String.Format(
          "Done ({0} sec.)", (DateTime.Now.Ticks - startTime) / TimeSpan.TicksPerSecond
          );

      // Must match the marker that StartProgress's callers write, minus the newline, so the
      // newline at the end of the line is kept when the marker is replaced.
      string doneMessage = ": in progress...";

      lock (rtbMessageBox)
      {
        string messageText = rtbMessageBox.Text;

        if (null != messageText)
        {
          // Only the most recent ": in progress..." marker is rewritten. For example, "[..] get:
          // in progress...\n" becomes "[..] get: Done (2 sec.)\n". If commands overlap, an earlier
          // marker stays as it is.
          int index = messageText.LastIndexOf(doneMessage);
          if (-1 != index)
          {
            rtbMessageBox.Select(index, doneMessage.Length);
            // Replacing the selected text rewrites only the marker, leaving the timestamp, the
            // command name and any later lines in place.
            rtbMessageBox.SelectedText = ": " + result;
          }
        }
      }
    }

    private void statusBar1_DrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
    {
      // With the status bar hidden by settings, the progress bar is never placed, and it stays
      // invisible as set in InitializeComponent.
      if (!statusBar1.Visible)
        return;

      // On the first owner-draw of sbProgress the real ProgressBar is laid over the panel. The
      // style is then switched to Text, so DrawItem does not fire for it again.
      if ((sbProgress == sbdevent.Panel) && (Progress.Bounds != sbdevent.Bounds))
      {
        // Panel bounds come from the status bar's own coordinate space. Only Y is converted below;
        // X is used as given.
        Rectangle bounds = sbdevent.Bounds;

        // Shrink panel and match it to progress bar.
        bounds.Inflate(1, 1);
        // Bounds are relative to the status bar, so Y is moved into form coordinates to line the
        // bar up with the panel.
        bounds.Y = statusBar1.Top + 2;
        Progress.Bounds = bounds;
        Progress.Visible = true;
        // With the style no longer OwnerDraw, this placement runs once, unless something sets the
        // panel back to OwnerDraw.
        sbProgress.Style = StatusBarPanelStyle.Text;
      }
    }
    #endregion
    #region GUI handlers
    /// <summary>
    /// Applies config to the refresh interval, visibility of the log, status bar and toolbar, the
    /// filter checks, the progress scale, the fetch size, the cache lifetime and the sort. It is
    /// called from the constructor and again when Settings returns OK.
    /// </summary>
    private void Initialize()
    {
      // When auto refresh is off the designer's 300000 ms stays, but refreshTimer is then never
      // started, since every Start and Stop call checks AutoRefreshList.
      if (config.MainForm.AutoRefreshList)
        refreshTimer.Interval = config.MainForm.RefreshTime;

      rtbMessageBox.Visible = config.MainForm.ShowLog;
      statusBar1.Visible = config.MainForm.ShowStatusbar;
      tbMain.Visible = config.MainForm.ShowToolbar;

      // These check marks are read by UpdateCurrentFolderList to filter rows, and the checked-out
      // and deleted ones also by listTimer_Tick to build the server filter.
      miShowChanged.Checked = config.MainForm.ShowChangedItems;
      miShowCheckedOut.Checked = config.MainForm.ShowCheckedItems;
      miShowRemoved.Checked = config.MainForm.ShowDeletedItems;
      miShowMissed.Checked = config.MainForm.ShowMissedItems;
      miShowTheOthers.Checked = config.MainForm.ShowOthersItems;
      miShowUnknown.Checked = config.MainForm.ShowUnknownItems;

      // One progress step per elapsed tick of the System.Timers.Timer. Its Interval is never set
      // here, so it keeps the 100 ms default. A 30000 ms timeout therefore gives Maximum = 300
      // steps. When the bar reaches Maximum, timer_Elapsed cancels the queue as a timeout.
      Progress.Maximum = config.Connection.Timeout / (int)timer.Interval;
      // PackageSize is set through the type name, so it is static and applies to every command
      // object at once.
      Command.PackageSize = config.MainForm.FetchBy;

      // RefreshTime is in milliseconds and the cache takes ticks. For example, 300000 ms × 10,000
      // = 3,000,000,000 ticks, which is 5 minutes. RenewedLifeTime keeps entries that are still
      // read alive.
      entryCache = new EntryCache(config.MainForm.RefreshTime * TimeSpan.TicksPerMillisecond);
      // Initialize builds a new cache on each call, so accepting Settings also drops every cached
      // entry, and folders are fetched again on their next refresh.
      entryCache.RenewedLifeTime = true;

      // By type is the mode that the Sort menu shows checked in InitializeComponent.
      CurrentFolderList.ListViewItemSorter = new ListViewComparer(ComparisonType.ByType);
    }

    /// <summary>
    /// Walks one path segment per level, matching node text exactly (case-sensitive). Returns null
    /// for an empty collection or on the first segment that has no match.
    /// </summary>
    private TreeNode FindNode(TreeNodeCollection nodes, string path)
    {
      // Matches one level at a time, recursing into the matched node's children with the rest of
      // the path.
      if (0 == nodes.Count)
        return null;

      // Server paths are absolute, but the tree root node is labelled "Root". So "/" maps to
      // "Root", and "/a/b" maps to "Root/a/b", which splits into Root, a, b. Renaming the root
      // node breaks every lookup.
      if (path.StartsWith("/"))
        path = path == "/" ? "Root" : "Root" + path;

      string[] parts = path.Split('/');
      string name = parts[0];

      // Siblings are scanned through NextNode from the first node; the first exact text match
      // wins.
      TreeNode node = nodes[0];
      while(null != node)
      {
        if (name == node.Text)
          break;
        node = node.NextNode;
      }

      if (null == node)
        return null;

      // Example: "Root/a/b" matches "Root" here and continues with "a/b" among its children. A
      // trailing slash leaves an empty last segment, which matches no node, so null is returned.
      if (1 < parts.Length)
        return FindNode(node.Nodes, String.Join("/", parts, 1, parts.Length - 1));

      return node;
    }

    /// <summary>
    /// Intermediate segments are created without a Tag. Only the last segment receives an EntryLink
    /// and a folder-state icon.
    /// </summary>
    private TreeNode CreateNode(TreeNodeCollection nodes, string path, Entry entry)
    {
      // Uses the same "/" to "Root" mapping as FindNode, so paths created here can be found there.
      if (path.StartsWith("/"))
        path = path == "/" ? "Root" : "Root" + path;

      string[] parts = path.Split('/');
      string name = parts[0];

      TreeNode node = null;

      if (0 < nodes.Count)
      {
        node = nodes[0];

        while(null != node)
        {
          if (name == node.Text)
            break;
          node = node.NextNode;
        }
      }

      if (null == node)
      {
        // A new node starts with the plain folder icon. Only the final segment's icon is changed
        // below.
        node = new TreeNode(name, IMG_FOLDER, IMG_FOLDER);

        nodes.Add(node);
      }

      if (1 < parts.Length)
        return CreateNode(node.Nodes, String.Join("/", parts, 1, parts.Length - 1), entry);

      int imageIndex;

      // A deleted folder shows the deleted icon even when it is also out of sync.
      if (entry.IsDeleted)
        imageIndex = IMG_FOLDER_DELETED;
      else if (!entry.IsSynchronized)
        imageIndex = IMG_FOLDER_MISSING;
      else
        imageIndex = IMG_FOLDER;

      node.ImageIndex = imageIndex;
      node.SelectedImageIndex = imageIndex;

      if (null != node.Tag)
      {
        EntryLink tag = (EntryLink)node.Tag;

        // The same entry keeps its EntryLink, so the cached child names survive. A different entry
        // gets a fresh link, which drops them.
        if (tag.Entry.Equals(entry))
        {
          // The new object replaces the old one, so later state checks and status text use the
          // latest listing.
          tag.Entry = entry;
          return node;
        }
      }

      // A node that had no Tag, or held a different entry, gets a new EntryLink with no child
      // names.
      node.Tag = new EntryLink(entry);

      return node;
    }

    private void UpdateWorkingFolderTree(string Path, ArrayList entries)
    {
      // BeginUpdate and EndUpdate in try/finally stop repainting during the change, and the tree
      // is unlocked even if an exception escapes.
      WorkingFolderTree.BeginUpdate();

      try
      {
        TreeNodeCollection nodes = WorkingFolderTree.Nodes;
        // Looked up before anything is added. It is null when the tree is empty or when the listed
        // folder has no node yet.
        TreeNode root = FindNode(nodes, Path);
        // Captured before any node is added, so it is true only on the very first fill of an empty
        // tree.
        bool initial = (0 == nodes.Count);

        // An empty listing means the folder no longer exists on the server, so its node (and
        // subtree) is removed from its parent, or from the top level if it has none.
        if ( (null == entries) || (0 == entries.Count) )
        {
          // Folder were deleted. Delete it in tree.

          if (null != root)
          {
            // Removing from the parent's collection drops the node together with its whole
            // subtree.
            if (null != root.Parent)
              nodes = root.Parent.Nodes;
        
            nodes.Remove(root);
          }
        }
        else
        {
          TreeNode child;

          // Update folders

          foreach(Entry entry in entries)
            if (!entry.IsFile)
            {
              // Only folders become nodes. Each full path is resolved from the top-level
              // collection, so folders at any depth land under the right parent, and missing
              // levels are created along the way.
              child = CreateNode(nodes, entry.Path, entry);
              // With no existing node, the first folder created (the listed folder itself) becomes
              // the root for the pruning below.
              if (null == root)
                root = child;
            }

          // Clear folders being removed

          if (null != root)
          {
            // Only the listed folder's direct children are checked for pruning; deeper levels are
            // left as they are.
            child = root.FirstNode;

            while(null != child)
            {
              // Children without a Tag were only created as path parts and never received an entry
              // of their own, so they are pruned.
              if (null == child.Tag)
              {
                TreeNode node = child;
                child = child.NextNode;
                root.Nodes.Remove(node);
              }
              else
                child = child.NextNode;
            }
          }
        }

        // Counted after the changes above, so removing the last folder disables the menus below.
        bool exists = 0 != WorkingFolderTree.Nodes.Count;

        if (initial && exists)
        {
          // The root is expanded and the list filled only once, on the first fill.
          WorkingFolderTree.Nodes[0].Expand();
          UpdateCurrentFolderList(entries);
        }

        // These View and Edit items need a tree to work on.
        miSearch.Enabled = exists;
        miSelectAll.Enabled = exists;
        miFilter.Enabled = exists;
        miSort.Enabled = exists;
      }
      finally
      {
        WorkingFolderTree.EndUpdate();
      }
    }

    /// <summary>
    /// Writes one row for an entry: tag, name, version, timestamp, status text and icon. The row
    /// needs four sub-items, as created in UpdateCurrentFolderList, or the SubItems indexes fail.
    /// </summary>
    private void UpdateItem(ListViewItem item, Entry entry)
    {
      item.Tag = entry;

      item.Text = entry.Name;
      item.SubItems[1].Text = entry.Version;
      // The timestamp is a Windows file time, which FromFileTime converts to local time. The "G"
      // text is what ListViewComparer parses back for date sorting.
      item.SubItems[2].Text = DateTime.FromFileTime(entry.Timestamp).ToString("G");

      ListViewItem.ListViewSubItem status = item.SubItems[3];
      status.Text = "";

      // The base icon: 0 for binary, 9 for text. Each state branch below either adds an offset to
      // it or replaces it.
      int imageIndex = entry.IsBinary ? IMG_BINARY_FILE : IMG_TEXT_FILE;

      // Entries the server did not send (local files and folders found on disk) get the unknown
      // icon and one status text, and skip every other state.
      if (!entry.IsReceivedFromServer)
      {
        imageIndex = entry.IsFile ? IMG_FILE_UNKNOWN : IMG_FOLDER_UNKNOWN;
        status.Text = "Unknown " + (entry.IsFile ? "file" : "folder");
      }
      else
      {
        if (entry.IsDeleted)
        {
          // Deleted-file icons are offsets from the base icon picked above. A binary file has
          // base IMG_FILE = 0, so 0 + 3 gives IMG_FILE_DELETED = 3. A text file has base
          // IMG_TEXT_FILE = 9, so it gets 12. The checked, changed and missing offsets below rely
          // on the same icon layout in smallIcons.
          imageIndex = entry.IsFile ? imageIndex + IMG_FILE_DELETED : IMG_FOLDER_DELETED;
          status.Text = "Deleted";
        }
        else if (entry.IsCheckedout)
        {
          // Checked-out offset: a binary file goes 0 → 2 (IMG_FILE_CHECKED) and a text file goes 9
          // → 11. This is applied to the base index, so it assumes no other offset was added
          // first.
          imageIndex += IMG_FILE_CHECKED;
              
          status.Text = "Checked by " + String.Join(", ", entry.CheckedBy);
        }
        else if (entry.IsPinned)
        {
          // Pinned replaces the base icon rather than adding an offset, so binary and text pinned
          // files look the same.
          imageIndex = IMG_FILE_PINNED;
          status.Text = "Pinned";
        }

        // When a status is already set, being out of sync only adds "; changed" or "; missing" and
        // the icon stays as chosen. Example: a checked-out text file that changed locally shows 11
        // and "Checked by …; changed". For a synchronised folder the icon ends as IMG_FOLDER,
        // whichever branch ran above.
        if (!entry.IsSynchronized)
        {
          if (0 == status.Text.Length)
          {
            // Example for a text file with no other status: it exists locally, so 9 + 1 = 10
            // (changed), or it is absent, so 9 + 4 = 13 (missing). A binary file gives 1 or 4.
            if (entry.IsFile)
              imageIndex = entry.Exists ? imageIndex + IMG_FILE_CHANGED : imageIndex + IMG_FILE_MISSING;
            else
              imageIndex = IMG_FOLDER_MISSING;

            status.Text = entry.Exists ? "Changed" : "Missing";
          }
          else
            status.Text += entry.Exists ? "; changed" : "; missing";
        }
        else if (!entry.IsFile)
          imageIndex = IMG_FOLDER;

        // Shared changes only the text, never the icon.
        if (entry.IsShared)
        {
          if (0 == status.Text.Length)
            status.Text = "Shared";
          else
            status.Text += "; shared";
        }
      }

      // The index is applied once, after every branch has adjusted it.
      item.ImageIndex = imageIndex;
    }

    /// <summary>
    /// Target for BeginInvoke when a list rebuild starts on a worker thread. It is set in the
    /// constructor.
    /// </summary>
    private UpdateListView updateListView;

    /// <summary>
    /// Rebuilds the list rows for a folder from entries. It filters them by state, adds local items
    /// the listing does not cover, reuses existing rows, then sorts. It expects a non-null entries
    /// list, and when there is no initial fill it needs a selected tree node.
    /// </summary>
    private void UpdateCurrentFolderList(ArrayList entries)
    {
      EntryLink tag;

      // Initial fill: nothing is selected yet and the listing starts with "/". entries[0] is the
      // root itself, so its children start at index 1.
      if ((null == WorkingFolderTree.SelectedNode) && (null != entries) && ("/" == ((Entry)entries[0]).Path))
      {
        // Initial fill up.

        tag = (EntryLink)WorkingFolderTree.Nodes[0].Tag;

        // The names go into the root's EntryLink, so the next listTimer_Tick for the root can be
        // served from the cache.
        for(int i = 1; i < entries.Count; i++)
        {
          Entry entry = (Entry)entries[i];
          tag.Add(entry.Name);
        }
      }
      else
        tag = (EntryLink)WorkingFolderTree.SelectedNode.Tag;

      // The folder itself is skipped in both passes below, since a listing includes it.
      Entry folder = tag.Entry;

      CurrentFolderList.BeginUpdate();
      try
      {
        try
        {
          // A queue keeps the accepted entries in listing order until the rows are filled.
          Queue entryQueue = new Queue();

          // Each entry falls into one bucket, checked in this order: deleted, then unsynchronised
          // (changed or missing), then checked out, then everything else. Each bucket is gated by
          // its filter menu item.
          for(int i = 0, l = entries.Count; i < l; ++i)
          {
            Entry entry = (Entry)entries[i];

            if (folder.Equals(entry))
              continue;

            if (entry.IsDeleted)
            {
              if (miShowRemoved.Checked)
                entryQueue.Enqueue(entry);

              continue;
            }

            if (!entry.IsSynchronized)
            {
              // A file that exists locally counts as changed and uses the changed filter; an
              // absent file counts as missing. A folder is tested against the missing filter
              // alone.
              if (entry.IsFile ? 
                entry.Exists && miShowChanged.Checked || !entry.Exists && miShowMissed.Checked
                : miShowMissed.Checked
                )
                entryQueue.Enqueue(entry);

              continue;
            }

            if (entry.IsCheckedout)
            {
              if (miShowCheckedOut.Checked)
                entryQueue.Enqueue(entry);

              continue;
            }

            if (miShowTheOthers.Checked)
              entryQueue.Enqueue(entry);

          }

          // Unknown items are local files and folders that the listing did not return. Full paths
          // are compared in lower case, so "A.txt" and "a.txt" count as the same file.
          if (miShowUnknown.Checked && folder.Exists)
          {
            // Relies on Entry's explicit conversion to DirectoryInfo. It is reached only when
            // folder.Exists, so there is something local to enumerate.
            System.IO.DirectoryInfo directoryInfo = (System.IO.DirectoryInfo)folder;
            Entry entry;
            int count = entries.Count;
            // Used as a set of lower-cased local paths that the listing already covers; the values
            // are all null.
            Hashtable localEntries = new Hashtable(count);

            for(int i = 0; i < count; ++i)
            {
              entry = (Entry)entries[i];

              if (folder.Equals(entry))
                continue;

              // Indexer assignment rather than Add, so two entries with the same lower-cased path
              // do not throw.
              localEntries[entry.LocalPath.ToLower()] = null;
            }

            foreach(FileSystemInfo fileSystemInfo in directoryInfo.GetFileSystemInfos())
            {
              string localPath = fileSystemInfo.FullName.ToLower();

              if (localEntries.ContainsKey(localPath))
              {
                localEntries.Remove(localPath);
                continue;
              }

              // Relies on Entry's implicit conversion from FileSystemInfo, which wraps a local
              // file or folder the server did not list.
              entry = fileSystemInfo;
              entry.SetPathRelativeTo(folder);

              // Local items are added only if Entry considers them valid after their path is set
              // relative to the folder.
              if (entry.IsValid)
                entryQueue.Enqueue(entry);
            }
          }

          // trim items, create missing ones:

          for(int i = CurrentFolderList.Items.Count - entryQueue.Count; 0 < i; i--)
            CurrentFolderList.Items.RemoveAt(CurrentFolderList.Items.Count - 1);

          // c is taken before any row is added. Rows below c are reused and rows from c on are
          // new, each with four empty sub-items matching the four columns.
          for(int i = 0, l = entryQueue.Count, c = CurrentFolderList.Items.Count; i < l; ++i)
          {
            // The trim above removes rows from the end until there are no more rows than queued
            // entries. Example: 10 rows and 6 entries drop 4. With 3 rows and 6 entries nothing is
            // dropped, and rows 3 to 5 are created here.
            Entry entry = (Entry)entryQueue.Dequeue();
            ListViewItem item;

            if (i >= c)
            {
              item = new ListViewItem(new string[]{"", "", "", ""});
              CurrentFolderList.Items.Add(item);
            }
            else
              item = CurrentFolderList.Items[i];

            // Every row, reused or new, is fully rewritten, so nothing from its previous entry
            // remains.
            UpdateItem(item, entry);
          }

          // Uses the ListViewItemSorter set in Initialize or by the Sort menu.
          CurrentFolderList.Sort();
          // Reused rows now hold different entries, so an old selection would point at the wrong
          // items.
          CurrentFolderList.SelectedItems.Clear();
        }
        catch(Exception e)
        {
          // The list may be left part-way, so the failure is logged.
          rtbMessageBox.AppendText(String.Format("[{0}] list: {1}\n", DateTime.Now.ToString("G"), e.Message));
        }
      }
      finally
      {
        CurrentFolderList.EndUpdate();
      }
    }

    /// <summary>
    /// Sorts folders before files whatever the sort mode, then orders by the selected key.
    /// </summary>
    internal class ListViewComparer : IComparer
    {
      public ListViewComparer(ComparisonType CompareBy)
      {
        type = CompareBy;
      }
      /// <summary>
      /// Rows without a Tag skip the folder ranking and go straight to the key comparison.
      /// </summary>
      public int Compare(Object Item1, Object Item2)
      {
        ListViewItem item1 = (ListViewItem)Item1;
        ListViewItem item2 = (ListViewItem)Item2;

        
        if ((null != item1.Tag) && (null != item2.Tag))
        {
          int rank1 = ((Entry)item1.Tag).IsFile ? 0 : 1;
          int rank2 = ((Entry)item2.Tag).IsFile ? 0 : 1;
        
          // A folder has rank 1 and a file rank 0, so rank2 - rank1 is negative when item1 is a
          // folder, and folders sort first.
          if (rank1 != rank2)
            return rank2 - rank1;
        }

        switch(type)
        {
        case ComparisonType.ByType:
          string name1 = item1.Text;
          string name2 = item2.Text;
          // Type order compares extensions first, then names without extension. So "b.cs" sorts
          // before "a.txt".
          int compareType = String.Compare(Path.GetExtension(name1), Path.GetExtension(name2));
          if (compareType != 0)
            return compareType;

          return String.Compare(Path.GetFileNameWithoutExtension(name1), Path.GetFileNameWithoutExtension(name2));

        case ComparisonType.ByDateTime:
          // Parses the displayed timestamp, which was written with format "G" in the current
          // culture. The same culture must be in effect for parsing.
          DateTime dateItem1 = DateTime.Parse(item1.SubItems[2].Text);
          DateTime dateItem2 = DateTime.Parse(item2.SubItems[2].Text);
          return DateTime.Compare(dateItem1, dateItem2);

        default:
          // ByName, and any value not handled above, compares the displayed names with the
          // culture-sensitive String.Compare.
          return String.Compare(item1.Text, item2.Text);
        }
      }

      /// <summary>
      /// Fixed for the comparer's lifetime. The Sort menu changes the mode by installing a new
      /// comparer.
      /// </summary>
      private ComparisonType type;
    }

    /// <summary>
    /// One key per Sort menu item.
    /// </summary>
    internal enum ComparisonType
    {
      ByName = 0,
      ByType = 1,
      ByDateTime = 2
    }

    /// <summary>
    /// Tree node tag. It holds the folder entry and the names of its children, without duplicates.
    /// The names are joined with the folder path to look entries up in entryCache.
    /// </summary>
    private class EntryLink
    {
      /// <summary>
      /// The folder this node stands for. CreateNode replaces it with a fresh object when the same
      /// entry is listed again.
      /// </summary>
      private Entry entry;
      /// <summary>
      /// Child names in the order they were first added. They are combined with the folder path in
      /// listTimer_Tick.
      /// </summary>
      private ArrayList children;

      public EntryLink(Entry entry)
      {
        this.entry = entry;
        children = new ArrayList();
      }

      public Entry Entry
      {
        get { return entry; }
        set { entry = value; }
      }

      public int Count
      {
        get { return children.Count; }
      }

      /// <summary>
      /// Returns the child name at the given position, in insertion order.
      /// </summary>
      public string this[int index]
      {
        get { return (string)children[index]; }
      }

      public void Add(string child)
      {
        // Contains is a linear scan, so adding n names costs on the order of n² comparisons.
        if (!children.Contains(child))
          children.Add(child);
      }

      /// <summary>
      /// With no names left, listTimer_Tick finds nothing to serve from the cache and queues a list
      /// command.
      /// </summary>
      public void Clear()
      {
        children.Clear();
      }
    }

    /// <summary>
    /// Acts on a chosen row. A file is opened for viewing, a server folder is selected in the tree,
    /// and a local-only folder is shown by itself in the list.
    /// </summary>
    private void SelectListViewItem(ListViewItem Item)
    {
      if ((null != Item) && (null != Item.Tag))
      {
        Entry entry = (Entry)Item.Tag;
        // Selecting a server folder's node raises AfterSelect, which refreshes the list for it.
        if (entry.IsFile)
          OpenEntry(entry, false);
        else if (entry.IsReceivedFromServer)
          WorkingFolderTree.SelectedNode = FindNode(WorkingFolderTree.Nodes, entry.Path);
        else
        {
          // A folder known only locally has no tree node, so the list is rebuilt from this single
          // entry.
          ArrayList entries = new ArrayList();
          entries.Add(entry);

          UpdateCurrentFolderList(entries);
        }
      }
    }

    /// <summary>
    /// Puts the login commands in the logged-in state; DisableAll puts them back.
    /// </summary>
    private void EnableLogout()
    {
      // Posted when called from the login thread, since the menu and toolbar belong to the UI
      // thread.
      if (InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(EnableLogout));
        return;
      }

      miLogin.Enabled = false;
      miLogout.Enabled = true;
      // Keeps the toggle button's pushed look in step with the session, whichever path logged in.
      tbtnLogin.Pushed = true;
    }

    /// <summary>
    /// Returns every control that needs a session to the logged-out state and empties the tree and
    /// the list. It is called on logout, on login or logout failure, and when the login dialog is
    /// cancelled.
    /// </summary>
    private void DisableAll()
    {
      if (InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(DisableAll));
        return;
      }

      // Auto-refresh must stop, or the timer would queue list commands with no session.
      if (config.MainForm.AutoRefreshList)
        refreshTimer.Stop();

      tbtnAdd.Enabled = false;
      tbtnDeleteFrom.Enabled = false;
      tbtnShare.Enabled = false;
      tbtnBranch.Enabled = false;
      tbtnGetLatestVersion.Enabled = false;
      tbtnHistory.Enabled = false;
      tbtnCheckOut.Enabled = false;
      tbtnCheckIn.Enabled = false;
      tbtnUndoCheckOut.Enabled = false;
      tbtnLabel.Enabled = false;

      tbtnRefresh.Enabled = false;
      tbtnUpLevel.Enabled = false;
      tbtnView.Enabled = false;
      tbtnEdit.Enabled = false;

      miProperties.Enabled = false;
      miViewFile.Enabled = false;
      miEditFile.Enabled = false;
      miSelectAll.Enabled = false;
      miInvertSelection.Enabled = false;
      miRefresh.Enabled = false;
      miUpOneLevel.Enabled = false;
      miSort.Enabled = false;
      miSearch.Enabled = false;
      miFilter.Enabled = false;
      // Login is the one repository item left enabled.
      miLogin.Enabled = true;
      miLogout.Enabled = false;
      miCreateNewProject.Enabled = false;
      miAddToRepository.Enabled = false;
      miRepositoryDelete.Enabled = false;
      miRecover.Enabled = false;
      miRepositoryRename.Enabled = false;
      miMoveToProject.Enabled = false;
      miShare.Enabled = false;
      miBranch.Enabled = false;
      miHistory.Enabled = false;
      miGetLatestVersion.Enabled = false;
      miCheckOut.Enabled = false;
      miCheckIn.Enabled = false;
      miUndoCheckOut.Enabled = false;
      miCreateLabel.Enabled = false;
      miGetLabeledVersion.Enabled = false;

      tbtnLogin.Pushed = false;
      // Choosing a working folder stays available without a session.
      tbtnSetWorkingFolder.Enabled = true;
      miSetWorkingFolder.Enabled = true;

      // Clearing the tree also clears every EntryLink, so nothing cached by child name survives a
      // logout. The selection is dropped first, since Mono's TreeView keeps it through Clear.
      WorkingFolderTree.SelectedNode = null;
      WorkingFolderTree.Nodes.Clear();
      CurrentFolderList.Items.Clear();

      // The status bar's local and server path texts, set by tree selection, are replaced here.
      sbStatus.Text = "Done";
      sbServer.Text = "";
    }

    /// <summary>
    /// Enter acts on the first selected row only, as a double-click does.
    /// </summary>
    private void CurrentFolderList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyCode == System.Windows.Forms.Keys.Enter)
        if (0 < CurrentFolderList.SelectedItems.Count)
        {
          ListViewItem SelectedItem = CurrentFolderList.SelectedItems[0];

          SelectListViewItem(SelectedItem);
        }
    }

    private void CurrentFolderList_DoubleClick(object sender, System.EventArgs e)
    {
      // Get clicked listview item.

      System.Drawing.Point mousepos = CurrentFolderList.PointToClient(Cursor.Position);

      // GetItemAt returns null when the click was not on a row, and SelectListViewItem ignores
      // null.
      ListViewItem SelectedItem = CurrentFolderList.GetItemAt(mousepos.X, mousepos.Y);

      SelectListViewItem(SelectedItem);
    }

    private void miSelectAll_Click(object sender, System.EventArgs e)
    {
      // Already selected rows are left alone, so only rows that change raise selection events.
      foreach(ListViewItem item in CurrentFolderList.Items)
        if (!item.Selected)
          item.Selected = true;
    }

    private void miInvertSelection_Click(object sender, System.EventArgs e)
    {
      // Each row flips, and the list raises a selection change for each row.
      foreach(ListViewItem item in CurrentFolderList.Items)
        item.Selected = !item.Selected;
    }

    /// <summary>
    /// Sends toolbar clicks to the matching menu handlers with a null sender. For refresh, that
    /// null drops the cached child names and forces a server fetch. Buttons with no branch here,
    /// such as Search, do nothing.
    /// </summary>
    private void tbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      if (tbtnLogin == e.Button)
      {
        if (tbtnLogin.Pushed)
          miLogin_Click(null, null);
        else
          miLogout_Click(null, null);

        return;
      }

      if (tbtnRefresh == e.Button)
      {
        miRefresh_Click(null, null);
        return;
      }

      if (tbtnUpLevel == e.Button)
      {
        miUpOneLevel_Click(null, null);
        return;
      }

      if (tbtnSetWorkingFolder == e.Button)
      {
        miSetWorkingFolder_Click(null, null);
        return;
      }

      if (tbtnSettings == e.Button)
      {
        miSettings_Click(null, null);
        return;
      }

      if (tbtnGetLatestVersion == e.Button)
      {
        miGetLatestVersion_Click(null, null);
        return;
      }

      // The button's main part adds the list selection. Create New Project is reached through its
      // drop-down menu.
      if (tbtnAdd == e.Button)
      {
        miAddToRepository_Click(null, null);
        return;
      }

      if (tbtnCheckIn == e.Button)
      {
        miCheckIn_Click(null, null);
        return;
      }

      if (tbtnCheckOut == e.Button)
      {
        miCheckOut_Click(null, null);
        return;
      }

      if (tbtnUndoCheckOut == e.Button)
      {
        miUndoCheckOut_Click(null, null);
        return;
      }

      if (tbtnBranch == e.Button)
      {
        miBranch_Click(null, null);
        return;
      }

      if (tbtnDeleteFrom == e.Button)
      {
        miRepositoryDelete_Click(null, null);
        return;
      }

      if (tbtnHistory == e.Button)
      {
        miHistory_Click(null, null);
        return;
      }

      if (tbtnLabel == e.Button)
      {
        miCreateLabel_Click(null, null);
        return;
      }

      if (tbtnShare == e.Button)
      {
        miShare_Click(null, null);
        return;
      }

      if (tbtnEdit == e.Button)
      {
        miEditFile_Click(null, null);
        return;
      }

      if (tbtnView == e.Button)
      {
        miViewFile_Click(null, null);
        return;
      }
    }

    private void miSetWorkingFolder_Click(object sender, System.EventArgs e)
    {
      // The dialog opens at the current working folder. Cancel leaves config and the cache
      // unchanged.
      openFolderDialog.SelectedPath = config.LocalFiles.WorkingFolder;

      if (openFolderDialog.ShowDialog() == DialogResult.OK)
      {
        config.LocalFiles.WorkingFolder = openFolderDialog.SelectedPath;
        config.Save();
        // Entries are built against a working folder, so the cache is emptied and rebuilt against
        // the new one.
        entryCache.Clear();
      }
    }

    private void miUpOneLevel_Click(object sender, System.EventArgs e)
    {
      // Enabled only for non-root nodes. The root's Parent is null.
      WorkingFolderTree.SelectedNode = WorkingFolderTree.SelectedNode.Parent;
    }

    private void miRefresh_Click(object sender, System.EventArgs e)
    {
      // listTimer (500 ms) debounces refreshes. Repeated calls restart it, so only the last one
      // fetches.
      listTimer.Stop();

      // A null sender (toolbar or code) clears the child names to force a server fetch. Menu
      // clicks, timer ticks and tree selection pass a sender, so they use the cache first.
      if (null != WorkingFolderTree.SelectedNode)
        if (null == sender)
        {
          EntryLink tag = (EntryLink)WorkingFolderTree.SelectedNode.Tag;
          tag.Clear();
        }

      listTimer.Start();
    }

    /// <summary>
    /// Attached to both Enter and SelectedIndexChanged, so the menu state follows the list whenever
    /// it gains focus or its selection changes.
    /// </summary>
    private void CurrentFolderList_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      int selection = CurrentFolderList.SelectedItems.Count;

      if (1 != selection)
      {
        tbtnView.Enabled = false;
        tbtnEdit.Enabled = false;
        miViewFile.Enabled = false;
        miEditFile.Enabled = false;
        miProperties.Enabled = false;
      }
      else
      {
        // Update menu for single item selection:

        Entry entry = (Entry)CurrentFolderList.SelectedItems[0].Tag;
        // View and Edit apply to files only. Properties works for both files and folders.
        tbtnView.Enabled = entry.IsFile;
        miViewFile.Enabled = entry.IsFile;
        tbtnEdit.Enabled = entry.IsFile;
        miEditFile.Enabled = entry.IsFile;
        miProperties.Enabled = true;
      }
			
      // Both flags start true. An empty selection leaves both true, which enables add and every
      // server command, as if the current folder were the target.
      bool anyUnknown = true;
      bool anyKnown = true;

      foreach(ListViewItem item in CurrentFolderList.SelectedItems)
      {
        // A row counts as known when its entry came from the server. Local-only rows count as
        // unknown.
        if (((Entry)item.Tag).IsReceivedFromServer)
          anyUnknown = false;
        else
          anyKnown = false;

        // Stops as soon as both kinds are seen, since neither flag can become true again.
        if (!anyUnknown && !anyKnown)
          break;
      }

      // True when no selected row came from the server, that is, when the selection is all
      // local-only or empty.
      bool addable = anyUnknown;

      miAddToRepository.Enabled = addable;
      cmiAddToRepository.Enabled = addable;

      // A single local-only row in a mixed selection disables every server command.
      if (!anyKnown)
      {
        miBranch.Enabled = false;
        miCheckIn.Enabled = false;
        miCheckOut.Enabled = false;
        miCreateLabel.Enabled = false;
        miGetLatestVersion.Enabled = false;
        miMoveToProject.Enabled = false;
        miRepositoryDelete.Enabled = false;
        miRecover.Enabled = false;
        miShare.Enabled = false;
        miUndoCheckOut.Enabled = false;
        tbtnBranch.Enabled = false;
        tbtnCheckIn.Enabled = false;
        tbtnCheckOut.Enabled = false;
        tbtnDeleteFrom.Enabled = false;
        tbtnLabel.Enabled = false;
        tbtnShare.Enabled = false;
        tbtnUndoCheckOut.Enabled = false;
        miRepositoryRename.Enabled = false;
        miHistory.Enabled = false;
        tbtnHistory.Enabled = false;
        miCreateNewProject.Enabled = false;
        cmiCreateNewProject.Enabled = false;
        miGetLabeledVersion.Enabled = false;

        return;
      }

      // Reached when every selected row is known, or nothing is selected.
      miBranch.Enabled = true;
      miCheckIn.Enabled = true;
      miCheckOut.Enabled = true;
      miCreateLabel.Enabled = true;
      miGetLatestVersion.Enabled = true;
      miMoveToProject.Enabled = true;
      miRepositoryDelete.Enabled = true;
      miRecover.Enabled = true;
      miShare.Enabled = true;
      miUndoCheckOut.Enabled = true;
      tbtnBranch.Enabled = true;
      tbtnCheckIn.Enabled = true;
      tbtnCheckOut.Enabled = true;
      tbtnDeleteFrom.Enabled = true;
      tbtnLabel.Enabled = true;
      tbtnShare.Enabled = true;
      tbtnUndoCheckOut.Enabled = true;
      tbtnDeleteFrom.Enabled = true;
      miCreateNewProject.Enabled = true;
      cmiCreateNewProject.Enabled = true;
      miGetLabeledVersion.Enabled = true;

      // Rename and history take one item. A selection count of 0 also passes, meaning the tree
      // folder.
      bool singlyKnown = (selection < 2);

      // Example: with 0 or 1 rows selected Rename and History are enabled; with 2 rows they are
      // disabled.
      miRepositoryRename.Enabled = singlyKnown;
      tbtnHistory.Enabled = singlyKnown;
      miHistory.Enabled = singlyKnown;
    }

    private void menuItem4_Select(object sender, System.EventArgs e)
    {
      rtbMessageBox.SelectAll();
    }

    private void menuItem8_Select(object sender, System.EventArgs e)
    {
      // Passing true keeps the copied text on the clipboard after the program exits.
      Clipboard.SetDataObject(rtbMessageBox.SelectedText, true);
    }

    private void menuItem10_Select(object sender, System.EventArgs e)
    {
      // Locked like the log writes in StartProgress and EndProgress, so a clear does not
      // interleave with a marker rewrite.
      lock (rtbMessageBox)
      {
        rtbMessageBox.Text = "";
      }
    }

    private void WorkingFolderTree_Enter (object sender, System.EventArgs e)
    {
      // Passing a null e shows the menu state for the node without triggering a refresh.
      WorkingFolderTree_AfterSelect(sender, null);
    }

    /// <summary>
    /// Sets the toolbar and menus from the selected folder and shows its local and server paths in
    /// the status bar.
    /// </summary>
    private void WorkingFolderTree_AfterSelect(object sender, TreeViewEventArgs e)
    {
      if (null == WorkingFolderTree.SelectedNode)
        return;

      // A real selection change refreshes with a non-null sender, so cached children are tried
      // before a server fetch.
      if (null != e)
        miRefresh_Click(sender, null);

      // Expects the selected node to carry an EntryLink, as CreateNode gives to every node it
      // names.
      Entry entry = ((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry;
      // The root cannot be deleted, shared, branched, moved or renamed, and has no parent to go up
      // to.
      bool isRoot = (entry.Path == "/");

      // Adding is offered for any folder: the drop-down's Create New Project works on the folder
      // itself.
      tbtnAdd.Enabled = true;
      tbtnDeleteFrom.Enabled = (!isRoot) && (!entry.IsDeleted);
      tbtnShare.Enabled = !isRoot;
      tbtnBranch.Enabled = !isRoot;
      tbtnGetLatestVersion.Enabled = true;
      tbtnHistory.Enabled = true;
      tbtnCheckOut.Enabled = true;
      tbtnCheckIn.Enabled = true;
      tbtnUndoCheckOut.Enabled = true;
      tbtnLabel.Enabled = true;

      tbtnRefresh.Enabled = true;
      tbtnUpLevel.Enabled = !isRoot;
      tbtnView.Enabled = false;
      tbtnEdit.Enabled = false;

      miProperties.Enabled = !isRoot;
      miViewFile.Enabled = false;
      miEditFile.Enabled = false;
      miInvertSelection.Enabled = true;
      miRefresh.Enabled = true;
      miUpOneLevel.Enabled = !isRoot;
      miCreateNewProject.Enabled = true;
      // Adding needs local-only rows in the list, so it starts disabled for a folder and is
      // enabled later by the list's selection handler.
      miAddToRepository.Enabled = false;
      miRepositoryDelete.Enabled = (!isRoot) && (!entry.IsDeleted);
      // Recover is offered only for a deleted folder, and Delete only for one that is not deleted.
      miRecover.Enabled = entry.IsDeleted;
      miRepositoryRename.Enabled = !isRoot;
      miMoveToProject.Enabled = !isRoot;
      miShare.Enabled = !isRoot;
      miBranch.Enabled = !isRoot;
      miHistory.Enabled = true;
      miGetLatestVersion.Enabled = true;
      miCheckOut.Enabled = true;
      miCheckIn.Enabled = true;
      miUndoCheckOut.Enabled = true;
      miCreateLabel.Enabled = true;
      miGetLabeledVersion.Enabled = true;

      cmiAddToRepository.Enabled = false;
      cmiCreateNewProject.Enabled = true;

      // Status shows the folder's local path and the server panel its repository path.
      sbStatus.Text = entry.LocalPath;
      sbServer.Text = entry.Path;
    }

    private void miShowChanged_Click(object sender, System.EventArgs e)
    {
      // Only the check mark changes; the list is filtered again on its next rebuild.
      miShowChanged.Checked = !miShowChanged.Checked;
    }

    private void miShowCheckedOut_Click(object sender, System.EventArgs e)
    {
      // Also sets the CHECKED server filter in listTimer_Tick, so unchecking it stops checked-out
      // items from being fetched.
      miShowCheckedOut.Checked = !miShowCheckedOut.Checked;
    }

    private void miShowRemoved_Click(object sender, System.EventArgs e)
    {
      // Also sets the DELETED server filter in listTimer_Tick.
      miShowRemoved.Checked = !miShowRemoved.Checked;
    }

    private void miShowMissed_Click(object sender, System.EventArgs e)
    {
      miShowMissed.Checked = !miShowMissed.Checked;
    }

    private void miShowUnknown_Click(object sender, System.EventArgs e)
    {
      // When checked, UpdateCurrentFolderList scans the local folder for items the listing does
      // not cover.
      miShowUnknown.Checked = !miShowUnknown.Checked;
    }

    private void miShowTheOthers_Click(object sender, System.EventArgs e)
    {
      miShowTheOthers.Checked = !miShowTheOthers.Checked;
    }

    private void miSortByName_Click(object sender, System.EventArgs e)
    {
      // The check marks are set by hand, since MenuItem.RadioCheck only changes how the mark is
      // drawn.
      CurrentFolderList.ListViewItemSorter = new ListViewComparer(ComparisonType.ByName);
      miSortByName.Checked = true;
      miSortByType.Checked = false;
      miSortByDate.Checked = false;
      CurrentFolderList.Sort();
    }

    private void miSortByType_Click(object sender, System.EventArgs e)
    {
      CurrentFolderList.ListViewItemSorter = new ListViewComparer(ComparisonType.ByType);
      miSortByName.Checked = false;
      miSortByType.Checked = true;
      miSortByDate.Checked = false;
      CurrentFolderList.Sort();
    }

    private void miSortByDate_Click(object sender, System.EventArgs e)
    {
      CurrentFolderList.ListViewItemSorter = new ListViewComparer(ComparisonType.ByDateTime);
      miSortByName.Checked = false;
      miSortByType.Checked = false;
      miSortByDate.Checked = true;
      CurrentFolderList.Sort();
    }

    /// <summary>
    /// Used to run Login on the thread pool through BeginInvoke, and to post StartLogin from
    /// MainForm_Load.
    /// </summary>
    internal delegate void LoginCallback(IUser user);

    /// <summary>
    /// Shows the login dialog, saves the user name and URL, and starts an asynchronous login. When
    /// the dialog is cancelled, it resets the UI to the logged-out state.
    /// </summary>
    private void miLogin_Click(object sender, System.EventArgs e)
    {
      // invoke LoginDialog to retrieve login settings:

      LoginDialog dialog = new LoginDialog();

      dialog.UserName = config.Connection.DefaultUser;
      dialog.ServiceURL = config.Connection.DefaultServiceURL;

      if (DialogResult.OK == dialog.ShowDialog())
      {
        // Start login operation:

        config.Connection.DefaultUser = dialog.UserName;
        config.Connection.DefaultServiceURL = dialog.ServiceURL;
        // The user name and URL are saved before the login is tried, so they are kept even if it
        // fails.
        config.Save();

        IUser user = new User();

        user.Name = dialog.UserName;
        // The password goes only on the user object, never into config.
        user.Password = dialog.Password;
        user.Server = dialog.ServiceURL;

        StartLogin(user);

        return;
      }

      // Cancelling the dialog also resets the UI to the logged-out state, which releases the
      // toolbar toggle.
      DisableAll();
      // Shown after the reset, so the toolbar toggle is already released.
      MessageBox.Show("Login cancelled");
    }

    /// <summary>
    /// Runs on a thread-pool thread started by StartLogin. Its UI writes are posted by
    /// StartProgress, EndProgress and DisableAll, and EndLogin continues once it returns.
    /// </summary>
    internal void Login(IUser user)
    {
      try
      {
        string progressMessage = String.Format(
          "[{0}] login: in progress...\n", DateTime.Now.ToString("G")
          );

        StartProgress(progressMessage);

        // A new provider for each login. EndLogin reads this field on another pool thread after
        // EndInvoke returns.
        service = new ServiceProvider();

        // The list's root is read from the settings, so it follows the user's working folder.
        config.LocalFiles.WorkingFolder = user.WorkingFolder;

        // Blocks this worker thread for up to the configured timeout.
        service.Login(user, config.Connection.Timeout);
      }
      catch(Exception e)
      {
        // Cleared so that miLogout_Click sees no session.
        service = null;

        DisableAll();
        EndProgress(e.Message);
        // Rethrown so that EndInvoke in EndLogin rethrows it and stops before the command objects
        // are created.
        throw e;
      }
    }

    /// <summary>
    /// AsyncCallback for the login delegate. It runs on a pool thread once Login returns or throws,
    /// and sets up the commands for the new session.
    /// </summary>
    internal void EndLogin (IAsyncResult ar)
    {
      LoginCallback caller = (LoginCallback)ar.AsyncState;
      
      // Rethrows any login failure, which Login has already logged. The commands below are created
      // only after a successful login; the failure goes no further, since an exception left on
      // this pool thread would end the program.
      try
      {
        caller.EndInvoke (ar);
      }
      catch(Exception)
      {
        return;
      }
      
      // Every command object is built on the service that Login just opened.
      cmdAdd = new Add(service);
      cmdBranch = new Branch(service);
      cmdCheckIn = new CheckIn(service);
      cmdCheckOut = new CheckOut(service);
      cmdDelete = new Delete(service);
      cmdGet = new Get(service);
      cmdGetLabel = new GetLabel(service);
      cmdLabel = new SybeTor.SCCClient.Label(service);
      cmdList = new List(service);
      cmdMove = new Move(service);
      cmdShare = new Share(service);
      cmdUndoCheckOut = new UndoCheckOut(service);
      cmdDestroy = new Destroy (service);
      cmdRecover = new Recover (service);
      
      // Completes the "login: in progress..." line with the elapsed time.
      EndProgress(null);
      EnableLogout();
      
      // A null argument clears the selected folder's child names, if any, and then starts the
      // first listing through listTimer_Tick.
      UpdateList(null);
    }

    /// <summary>
    /// Runs Logout on the thread pool. EndLogout receives the delegate back as AsyncState.
    /// </summary>
    private delegate void LogoutCallback();

    /// <summary>
    /// Does nothing when there is no session, for example when the login toggle is released after a
    /// failed login.
    /// </summary>
    private void miLogout_Click(object sender, System.EventArgs e)
    {
      if (null != service)
      {
        LogoutCallback callback = new LogoutCallback(Logout);
        AsyncCallback endLogout = new AsyncCallback(EndLogout);

        // Same asynchronous pattern as login. EndLogout clears the session and the UI after Logout
        // returns.
        callback.BeginInvoke(endLogout, callback);
      }
    }

    /// <summary>
    /// Runs on a pool thread. It releases the commands and the service; EndLogout then resets the
    /// UI.
    /// </summary>
    private void Logout()
    {
      try
      {
        string progressMessage = String.Format(
          "[{0}] logout: in progress...\n", DateTime.Now.ToString("G")
          );

        StartProgress(progressMessage);

        // Commands are released before the service they were built on is disposed.
        cmdAdd = null;
        cmdBranch = null;
        cmdCheckIn = null;
        cmdCheckOut = null;
        cmdDelete = null;
        cmdGet = null;
        cmdGetLabel = null;
        cmdLabel = null;
        cmdList = null;
        cmdMove = null;
        cmdShare = null;
        cmdUndoCheckOut = null;
        cmdDestroy = null;
        cmdRecover = null;

        // Disposes the service that every command object was built on, after those objects are
        // released above.
        service.Dispose();
      }
      catch(Exception e)
      {
        service = null;

        DisableAll();
        EndProgress(e.Message);
        throw e;
      }
    }

    /// <summary>
    /// AsyncCallback for the logout delegate, run on a pool thread.
    /// </summary>
    private void EndLogout(IAsyncResult ar)
    {
      LogoutCallback caller = (LogoutCallback)ar.AsyncState;

      // Rethrows a logout failure, which skips the reset below; the catch in Logout has already
      // done it.
      try
      {
        caller.EndInvoke (ar);
      }
      catch(Exception)
      {
        return;
      }

      // Cleared only after a successful Logout; the failure path clears it in Logout's catch.
      service = null;

      DisableAll();
      EndProgress(null);     
    }

    private void miList_Click(object sender, System.EventArgs e)
    {
      miList.Checked = true;
      miDetails.Checked = false;

      CurrentFolderList.View = System.Windows.Forms.View.List;
    }

    private void miDetails_Click(object sender, System.EventArgs e)
    {
      miList.Checked = false;
      miDetails.Checked = true;

      CurrentFolderList.View = System.Windows.Forms.View.Details;
    }

    private void miExit_Click(object sender, System.EventArgs e)
    {
      // Close raises Closing, where settings are saved and the session released.
      Close();
    }

    private void miAbout_Click (object sender, System.EventArgs e)
    {
      // Show dialog:

      AboutDialog dialog = new AboutDialog();
      dialog.ShowDialog();
    }

    private void miSettings_Click(object sender, System.EventArgs e)
    {
      // Show dialog and update settings:

      SettingsDialog dialog = new SettingsDialog(config);

      // Only OK applies the settings, and that also creates a new entry cache.
      if (DialogResult.OK == dialog.ShowDialog())
        Initialize();
    }

    /// <summary>
    /// Target for BeginInvoke when a tree update starts on a worker thread. It is set in the
    /// constructor.
    /// </summary>
    private UpdateTreeView updateTreeView;

    /// <summary>
    /// Fires once per start (it stops itself). It rebuilds from the cache when it can and otherwise
    /// queues a list command.
    /// </summary>
    private void listTimer_Tick(object sender, System.EventArgs e)
    {
      // UpdateList calls this from the command queue's worker too; the timer and the tree are used
      // on the UI thread.
      if (InvokeRequired)
      {
        BeginInvoke(new EventHandler(listTimer_Tick), new object[] {sender, e});
        return;
      }

      listTimer.Stop();

      // With no selected node (for example right after login), the root "/" under the configured
      // working folder is listed.
      Entry folder;

      if (null != WorkingFolderTree.SelectedNode)
      {
        // Try to use cached entries:

        EntryLink link = (EntryLink)WorkingFolderTree.SelectedNode.Tag;
        folder = link.Entry;

        // Stays null when the folder has no child names, so a folder not yet listed always goes to
        // the server.
        ArrayList entries = null;
        // Stops at the first name missing from the cache. If any is missing, or the folder has no
        // known children, entries is null and a list is fetched.
        for(int i = 0; i < link.Count; i++)
        {
          // NormalizePath is relied on to turn the raw join, such as "//a" for a child "a" of the
          // root, into the key the cache stores.
          string path = Descriptor.NormalizePath(folder.Path + "/" + link[i]);

          Entry entry = entryCache[path];

          if (null == entry)
          {
            entries = null;
            break;
          }

          if (null == entries)
            entries = new ArrayList();

          entries.Add(entry);
        }

        if (null != entries)
        {
          // Posted even on the UI thread, so the tree and list update after this tick returns. The
          // cached path does not use the command queue.
          WorkingFolderTree.BeginInvoke(
            updateTreeView, new object[] {folder.Path, entries}
          );

          CurrentFolderList.BeginInvoke(updateListView, new object[] {entries});

          return;
        }
      }
      else
        folder = Entry.GetInstance(config.LocalFiles.WorkingFolder, "/", false);

      // Execute list command:

      FilterOptions filter = 
        FilterOptions.FILE | 
        FilterOptions.FOLDER | 
        FilterOptions.BINARY |
        FilterOptions.SHARED;

      // Files, folders, binary and shared items are always requested. Checked-out and deleted
      // items follow the filter menu, so unchecking those also stops them being fetched.
      if (miShowCheckedOut.Checked)
        filter |= FilterOptions.CHECKED;

      if (miShowRemoved.Checked)
        filter |= FilterOptions.DELETED;

      // Pinned items come back from the server only when this filter flag is set.
      if (config.MainForm.RecognizePinnedItems)
        filter |= FilterOptions.PINNED;

      // The queue runs the list on its worker. CommandStartHandler, FetchEntries and
      // CommandFinishHandler then fill the log, the cache, the tree and the list.
      commands.Add(new QCommand(cmdList, folder, filter));
    }

    /// <summary>
    /// Gets server copies of the selected known rows, or of the tree's folder, into a local folder
    /// chosen in GetDialog, with options from the dialog and the settings.
    /// </summary>
    private void miGetLatestVersion_Click(object sender, System.EventArgs e)
    {
      Entry entry;

      ArrayList entries = new ArrayList();

      // The list selection is used only while the list has focus. Otherwise the tree's folder is
      // the target. Local-only items are skipped because the server has no version of them.
      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      // The first entry's current parent seeds the dialog.
      entry = (Entry)entries[0];

      // The target folder offered comes from the first entry. The folder chosen is then applied as
      // the parent of every entry.
      GetDialog dialog = new GetDialog(entry.Parent);

      if (DialogResult.OK != dialog.ShowDialog())
        return;
			
      // The chosen local folder becomes the Parent of every entry before queuing. Example: two
      // rows from one folder both go to the same chosen folder.
      foreach(Entry target in entries)
        target.Parent = dialog.LocalPath;

      QCommand command = new QCommand(cmdGet, entries);

      if (dialog.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (dialog.UseCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      if (dialog.Recursive)
        command.options |= CommandOptions.Recursive;

      // OverwriteCheckedOutFiles lets a get overwrite files that are checked out locally, when settings allow it.
      if (config.SourceControl.OverwriteCheckedoutFiles)
        command.options |= CommandOptions.OverwriteCheckedOutFiles;

      // The queue runs the get; CommandFinishHandler then re-lists the entry when there is exactly
      // one, and otherwise forces a fresh fetch.
      commands.Add(command);
    }

    /// <summary>
    /// Saves the window state and bounds, then disposes the queue and the service. Nothing here
    /// cancels the close.
    /// </summary>
    private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      switch(this.WindowState)
      {
      case FormWindowState.Minimized:
        // This encoding (-1, 0, 1) must match the switch in the constructor. Only the Normal state
        // saves bounds, so restoring from maximised uses the last normal size.
        config.MainForm.WindowState = -1;
        break;

      case FormWindowState.Normal:
        config.MainForm.WindowState = 0;
        config.MainForm.Left = this.Location.X;
        config.MainForm.Top = this.Location.Y;
        config.MainForm.Width = this.Size.Width;
        config.MainForm.Height = this.Size.Height;
        break;

      case FormWindowState.Maximized:
        config.MainForm.WindowState = 1;
        break;
      }

      // Saves the other config changes made during the session as well as the window data.
      config.Save();

      // The queue is disposed before the commands and the service it runs against are dropped.
      commands.Dispose();
      commands = null;

      cmdAdd = null;
      cmdBranch = null;
      cmdCheckIn = null;
      cmdCheckOut = null;
      cmdDelete = null;
      cmdGet = null;
      cmdGetLabel = null;
      cmdLabel = null;
      cmdList = null;
      cmdMove = null;
      cmdShare = null;
      cmdUndoCheckOut = null;
      cmdDestroy = null;
      cmdRecover = null;

      // service is null when no one is logged in, so the check avoids calling Dispose on nothing.
      if (null != service)
        service.Dispose();

      service = null;
    }

    /// <summary>
    /// Adds local-only rows to the repository. There is no tree fallback, so without selected
    /// local-only rows in a focused list, nothing is queued.
    /// </summary>
    private void miAddToRepository_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (!entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }

      if (0 == entries.Count)
        return;

      // Collects the comments and the read-only, current-time and recursive choices used below.
      CommonCommandDialog dialog = new CommonCommandDialog("Add file/project to repository");

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The comments go in the QCommand's third argument.
      QCommand command = new QCommand(cmdAdd, entries, dialog.Comments);

      if (dialog.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;
    
      if (dialog.UseCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      if (dialog.Recursive)
        command.options |= CommandOptions.Recursive;

      // Deleting local copies after an add comes from the settings, not the dialog.
      if (config.LocalFiles.DeleteLocalCopies)
        command.options |= CommandOptions.DelLocalCopies;

      commands.Add(command);
    }

    /// <summary>
    /// Checks in the selected known rows, or the tree's folder. When KeepCheckedOut is on, it
    /// queues a check-out of the same entries right after.
    /// </summary>
    private void miCheckIn_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      CommonCommandDialog dialog = new CommonCommandDialog("Check files/folders in");

      // Silent check-in skips the dialog, but its options and comments are still read, so the
      // dialog's defaults apply.
      if (!(config.SourceControl.UseSilientCheckIn || (DialogResult.OK == dialog.ShowDialog())))
        return;

      // Example: with silent check-in on, the dialog is never shown, so Comments and the option
      // flags hold the dialog's initial values.
      QCommand command = new QCommand(cmdCheckIn, entries, dialog.Comments);

      if (dialog.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (dialog.UseCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      if (dialog.Recursive)
        command.options |= CommandOptions.Recursive;

      // Local copies are removed only when files are not re-checked out afterwards.
      if (!config.SourceControl.KeepCheckedOut && config.LocalFiles.DeleteLocalCopies)
        command.options |= CommandOptions.DelLocalCopies;

      // The queue runs commands in the order added, so the check-out below follows this check-in.
      commands.Add(command);

      // Keeping files checked out is done as a separate check-out queued right after the check-in,
      // with the same options and no comments.
      if (config.SourceControl.KeepCheckedOut)
      {
        // keep files checked out:

        command = new QCommand(cmdCheckOut, entries);

        if (dialog.UseReadOnly)
          command.options |= CommandOptions.MarkReadOnly;

        if (dialog.UseCurrentTime)
          command.options |= CommandOptions.SetCurrentTime;

        if (dialog.Recursive)
          command.options |= CommandOptions.Recursive;

        commands.Add(command);
      }
    }

    /// <summary>
    /// Checks out the selected known rows, or the tree's folder. Silent check-out skips the dialog
    /// as check-in does.
    /// </summary>
    private void miCheckOut_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      CommonCommandDialog dialog = new CommonCommandDialog("Check files/folders out");

      // As with check-in, a silent check-out reads the unshown dialog's default comments and
      // options.
      if (!(config.SourceControl.UseSilientCheckOut || (DialogResult.OK == dialog.ShowDialog())))
        return;

      QCommand command = new QCommand(cmdCheckOut, entries, dialog.Comments);

      if (dialog.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (dialog.UseCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      if (dialog.Recursive)
        command.options |= CommandOptions.Recursive;

      commands.Add(command);
    }

    /// <summary>
    /// Undoes a check-out without a dialog. Read-only, current time and local-copy deletion come
    /// from the LocalFiles settings.
    /// </summary>
    private void miUndoCheckOut_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      // No comments are passed; undo takes only the entries and options.
      QCommand command = new QCommand(cmdUndoCheckOut, entries);

      if (config.LocalFiles.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (config.LocalFiles.SetCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      // Undo always recurses, whatever the settings.
      command.options |= CommandOptions.Recursive;

      if (config.LocalFiles.DeleteLocalCopies)
        command.options |= CommandOptions.DelLocalCopies;

      commands.Add(command);
    }

    /// <summary>
    /// Deletes or destroys the selected known rows, or the tree's folder, after confirmation in
    /// DeleteDialog.
    /// </summary>
    private void miRepositoryDelete_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      // The dialog chooses permanent destroy versus delete, and whether local copies go too.
      DeleteDialog dialog = new DeleteDialog();

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // Permanently selects destroy instead of delete. Both reset the folder's cached children
      // when they finish.
      QCommand command = new QCommand(dialog.Permanently ? cmdDestroy : cmdDelete, entries);

      // The dialog, not the settings, decides whether local copies are deleted.
      if (dialog.DeleteLocally)
        command.options |= CommandOptions.DelLocalCopies;

      commands.Add(command);
    }

    /// <summary>
    /// Creates a local folder under the selected tree folder, then queues an add for the matching
    /// repository path.
    /// </summary>
    private void miCreateNewProject_Click(object sender, System.EventArgs e)
    {
      // Uses the tree's folder whichever control has focus.
      Entry parent = ((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry;

      NewProjectDialog dialog = new NewProjectDialog(parent.LocalPath);

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // Create folder:

      string localPath = System.IO.Path.Combine(parent.LocalPath, dialog.ProjectName);

      // The local folder is created before the add is queued, so the add finds it on disk.
      // CreateDirectory does nothing if it already exists.
      System.IO.Directory.CreateDirectory(localPath);

      // Create new folder in repository:

      string path = parent.Path.TrimEnd('/') + "/" + dialog.ProjectName;

      // The entry is built from the working folder and the server path, so its local location
      // follows the same mapping as listed entries.
      Entry entry = Entry.GetInstance(config.LocalFiles.WorkingFolder, path, false);

      // Finishing an add passes null to UpdateList, so the new project appears after a fresh
      // fetch.
      commands.Add(new QCommand(cmdAdd, entry));
    }

    /// <summary>
    /// Recovers deleted items without a dialog, using the read-only and current-time settings.
    /// </summary>
    private void miRecover_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      // CommandFinishHandler re-lists a single recovered entry so its deleted state clears in the
      // list.
      QCommand command = new QCommand(cmdRecover, entries);

      if (config.LocalFiles.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (config.LocalFiles.SetCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      commands.Add(command);
    }

    private void miRepositoryRename_Click(object sender, System.EventArgs e)
    {
      MessageBox.Show("Method not implemented", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Shows history for the last selected row, or for the tree's folder, over a period chosen
    /// first.
    /// </summary>
    private void miHistory_Click(object sender, System.EventArgs e)
    {
      Entry entry = null;

      // The last selected item decides. A local-only last item falls back to the tree's folder.
      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (!entry.IsReceivedFromServer)
          entry = null;
        }
      }

      if (null == entry)
        entry = ((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry;

      // Cancelling the period dialog shows no history.
      HistoryPeriodDialog period = new HistoryPeriodDialog();

      if (DialogResult.OK != period.ShowDialog())
        return;

      // The history dialog works against the service directly, not through the command queue.
      HistoryDialog dialog = new HistoryDialog(service, entry, period.StartDate, period.EndDate);

      dialog.ShowDialog();

      // Commands run from the history dialog can change items, so the child names are cleared and
      // fetched again.
      if (dialog.IsModified)
        UpdateList(null);
    }

    /// <summary>
    /// Labels the selected known rows, or the tree's folder, with a name from LabelNameDialog.
    /// </summary>
    private void miCreateLabel_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      LabelNameDialog dialog = new LabelNameDialog();

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The label name takes the QCommand's third argument, where other commands take comments or
      // a project.
      commands.Add(new QCommand(cmdLabel, entries, dialog.LabelName));
    }

    /// <summary>
    /// Gets the version carrying a label for the selected known rows, or the tree's folder.
    /// </summary>
    private void miGetLabeledVersion_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      Entry first = (Entry)entries[0];

      // The dialog is seeded with the first entry's parent folder. Unlike get latest, no Parent is
      // changed here.
      GetLabelDialog dialog = new GetLabelDialog(first.Parent);

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The label name fills the QCommand's third argument.
      QCommand command = new QCommand(cmdGetLabel, entries, dialog.LabelName);

      if (dialog.UseReadOnly)
        command.options |= CommandOptions.MarkReadOnly;

      if (dialog.UseCurrentTime)
        command.options |= CommandOptions.SetCurrentTime;

      // Labeled gets always recurse.
      command.options |= CommandOptions.Recursive;

      if (config.SourceControl.OverwriteCheckedoutFiles)
        command.options |= CommandOptions.OverwriteCheckedOutFiles;

      commands.Add(command);
    }

    /// <summary>
    /// A single selected file in a focused list opens file properties. Otherwise, including a
    /// single selected folder row, the project properties dialog opens for that row or for the
    /// tree's folder.
    /// </summary>
    private void miProperties_Click(object sender, System.EventArgs e)
    {
      Entry entry;

      // Get selected item (quique selection or current directory)

      if ((this.ActiveControl == CurrentFolderList) && (1 == CurrentFolderList.SelectedItems.Count))
      {
        // The selected row's entry; if it is a folder, it falls through to the project dialog
        // below.
        entry = (Entry)CurrentFolderList.SelectedItems[0].Tag;

        // File.

        if (entry.IsFile)
        {
          FilePropertiesDialog dialog = new FilePropertiesDialog(entry);

          if (DialogResult.OK != dialog.ShowDialog())
            return;

          // The properties dialog can toggle the deleted state. Only a change queues a delete or a
          // recover.
          if (!entry.IsDeleted && dialog.IsDeleted)
          {
            // Marking a file deleted queues a delete, whose options come from the LocalFiles
            // settings.
            QCommand command = new QCommand(cmdDelete, entry);

            if (config.LocalFiles.UseReadOnly)
              command.options |= CommandOptions.MarkReadOnly;

            if (config.LocalFiles.SetCurrentTime)
              command.options |= CommandOptions.SetCurrentTime;

            // RemoveAfterDelete, not DeleteLocalCopies, decides whether the local file goes too.
            if (config.LocalFiles.RemoveAfterDelete)
              command.options |= CommandOptions.DelLocalCopies;

            commands.Add(command);

            return;
          }

          if (entry.IsDeleted && !dialog.IsDeleted)
          {
            QCommand command = new QCommand(cmdRecover, entry);

            if (config.LocalFiles.UseReadOnly)
              command.options |= CommandOptions.MarkReadOnly;

            if (config.LocalFiles.SetCurrentTime)
              command.options |= CommandOptions.SetCurrentTime;

            commands.Add(command);
          }

          return;
        }
      }
      else
      {
        // Folder:
        entry = ((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry;
      }

      // The project dialog receives the service, so it can query the server itself.
      ProjectPropertiesDialog folderDialog = new ProjectPropertiesDialog(service, entry);

      if (DialogResult.OK != folderDialog.ShowDialog())
        return;

      // Cloaking is set on the entry object directly, without queuing a command.
      entry.IsCloaked = folderDialog.IsCloaked;

      // Same toggle handling as for files, applied to the folder entry.
      if (!entry.IsDeleted && folderDialog.IsDeleted)
      {
        QCommand command = new QCommand(cmdDelete, entry);

        if (config.LocalFiles.RemoveAfterDelete)
          command.options |= CommandOptions.DelLocalCopies;

        if (config.LocalFiles.SetCurrentTime)
          command.options |= CommandOptions.SetCurrentTime;

        if (config.LocalFiles.UseReadOnly)
          command.options |= CommandOptions.MarkReadOnly;

        commands.Add(command);
        return;
      }

      if (entry.IsDeleted && !folderDialog.IsDeleted)
      {
        QCommand command = new QCommand(cmdRecover, entry);

        if (config.LocalFiles.SetCurrentTime)
          command.options |= CommandOptions.SetCurrentTime;

        if (config.LocalFiles.UseReadOnly)
          command.options |= CommandOptions.MarkReadOnly;

        commands.Add(command);
      }
    }

    /// <summary>
    /// Copies the enabled state of the main-menu items to the shared context menu used by the tree
    /// and the list, just before it opens.
    /// </summary>
    private void contextMenu3_Popup(object sender, System.EventArgs e)
    {
      // Control is updated for expanded context menus.

      // Test for selection in a current view:

      bool hasSelection;

      // Context items mirror the main-menu state, which the tree and list selection handlers keep
      // up to date. With no selection they keep their previous state.
      if (this.ActiveControl == WorkingFolderTree)
        hasSelection = (null != WorkingFolderTree.SelectedNode);
      else
        hasSelection = (0 < CurrentFolderList.SelectedItems.Count);

      // Example: with no selected node in the focused tree, the items keep the state from the last
      // popup.
      if (hasSelection)
      {
        itmAddToRepository.Enabled = miAddToRepository.Enabled;
        itmCheckIn.Enabled = miCheckIn.Enabled;
        itmCheckOut.Enabled = miCheckOut.Enabled;
        itmDelete.Enabled = miRepositoryDelete.Enabled;
        itmEdit.Enabled = miEditFile.Enabled;
        itmGetLatestVersion.Enabled = miGetLatestVersion.Enabled;
        itmHistory.Enabled = miHistory.Enabled;
        itmProperties.Enabled = miProperties.Enabled;
        itmRecover.Enabled = miRecover.Enabled;
        itmRename.Enabled = miRepositoryRename.Enabled;
        itmUndoCheckOut.Enabled = miUndoCheckOut.Enabled;
        itmView.Enabled = miViewFile.Enabled;
      }
    }

    /// <summary>
    /// Opens the single selected file read-only. It does nothing with no selection or several rows.
    /// </summary>
    private void miViewFile_Click(object sender, System.EventArgs e)
    {
      // Get and show item if a current view has a selection:

      if ((this.ActiveControl == CurrentFolderList) && (1 == CurrentFolderList.SelectedItems.Count))
      {
        // Assumes the row is a file; miViewFile is enabled only for a single file row.
        Entry entry = (Entry)CurrentFolderList.SelectedItems[0].Tag;
        OpenEntry(entry, false);
      }      
    }

    /// <summary>
    /// Runs Edit asynchronously; EndEdit receives the delegate back as AsyncState.
    /// </summary>
    private delegate void EditCallback(Entry entry, ProcessStartInfo info);

    /// <summary>
    /// Runs synchronously on a caller-supplied thread: check out, open the editor and wait for it
    /// to exit, then check in. The list is updated after each step.
    /// </summary>
    private void Edit(Entry entry, ProcessStartInfo info)
    {
      // Zero means no options. Flags are added as each step needs them.
      CommandOptions options = 0;

      if (config.LocalFiles.SetCurrentTime)
        options |= CommandOptions.SetCurrentTime;

      // Runs directly rather than through the queue. An exception here skips the editor and the
      // check-in, and reaches EndEdit.
      cmdCheckOut.Execute(entry, options);

      UpdateEntry(entry);

      Process process = Process.Start(info);
      // Blocks the calling thread until the editor process exits, which is why Edit runs off the
      // UI thread.
      process.WaitForExit();

      // Options build up after the editor closes: SetCurrentTime from the check-out stays, and
      // read-only, keep-checked-out and delete-local flags are added for the check-in only.
      if (config.LocalFiles.UseReadOnly)
        options |= CommandOptions.MarkReadOnly;


      // KeepCheckedOut is passed on to the check-in options.
      if (config.SourceControl.KeepCheckedOut)
        options |= CommandOptions.KeepCheckedOut;

      if (config.LocalFiles.DeleteLocalCopies)
        options |= CommandOptions.DelLocalCopies;

      // Checks in whatever the editor left on disk.
      cmdCheckIn.Execute(entry, options);

      UpdateEntry(entry);
    }

    /// <summary>
    /// AsyncCallback for Edit, run on a pool thread when Edit returns or throws.
    /// </summary>
    private void EndEdit(IAsyncResult ar)
    {
      EditCallback caller = (EditCallback)ar.AsyncState;

      // A failed edit is logged; an exception left on this pool thread would end the program.
      try
      {
        caller.EndInvoke (ar);
      }
      catch(Exception e)
      {
        string message = String.Format("[{0}] edit: {1}\n", DateTime.Now.ToString("G"), e.Message);
        // Posted to the UI thread, since this callback runs on a pool thread.
        rtbMessageBox.BeginInvoke(new ProgressCallback(rtbMessageBox.AppendText), new object[] {message});
      }
    }

    /// <summary>
    /// Opens the single selected file for editing. It does nothing with no selection or several
    /// rows.
    /// </summary>
    private void miEditFile_Click(object sender, System.EventArgs e)
    {
      // Get and show item if a current view has a selection:

      if ((this.ActiveControl == CurrentFolderList) && (1 == CurrentFolderList.SelectedItems.Count))
      {
        Entry entry = (Entry)CurrentFolderList.SelectedItems[0].Tag;
        OpenEntry(entry, true);
      }      
    }

    /// <summary>
    /// Moves the selected known rows, or the tree's folder, into a project chosen from the server.
    /// </summary>
    private void miMoveToProject_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      // The dialog receives the service so it can browse the server's projects.
      SelectProjectDialog dialog = new SelectProjectDialog("Move the selected item(s) to the project:", service);

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The chosen project is the QCommand's third argument.
      commands.Add(new QCommand(cmdMove, entries, dialog.Project));
    }

    /// <summary>
    /// Shares the selected known rows, or the tree's folder, into a project chosen from the server.
    /// </summary>
    private void miShare_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      SelectProjectDialog dialog = new SelectProjectDialog("Share the selected item(s) to the project:", service);

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The chosen project is the QCommand's third argument, as for move.
      commands.Add(new QCommand(cmdShare, entries, dialog.Project));
    }

    /// <summary>
    /// Branches the selected known rows, or the tree's folder, with comments from the dialog.
    /// </summary>
    private void miBranch_Click(object sender, System.EventArgs e)
    {
      ArrayList entries = new ArrayList();

      if ((this.ActiveControl == CurrentFolderList) && (0 < CurrentFolderList.SelectedItems.Count))
      {
        Entry entry;
        foreach(ListViewItem item in CurrentFolderList.SelectedItems)
        {
          entry = (Entry)item.Tag;
          if (entry.IsReceivedFromServer)
            entries.Add(entry);
        }
      }
      else
        entries.Add(((EntryLink)WorkingFolderTree.SelectedNode.Tag).Entry);

      if (0 == entries.Count)
        return;

      CommonCommandDialog dialog = new CommonCommandDialog("Branch");

      if (DialogResult.OK != dialog.ShowDialog())
        return;

      // The comments go in the QCommand's third argument.
      commands.Add(new QCommand(cmdBranch, entries, dialog.Comments));
    }

    private void MainForm_Load(object sender, System.EventArgs e)
    {
      // Set by Main from the command-line arguments. Logs in automatically once the form is
      // loaded, through the same asynchronous path as the Login menu. Mono raises Load while it
      // creates the form's handle, and until then InvokeRequired answers false on other threads,
      // so the login is posted: started from the message loop, its pool thread hands its writes
      // to the form to the UI thread.
      if (loginUser != null)
        BeginInvoke(new LoginCallback(StartLogin), new object[] {loginUser});
    }

    /// <summary>
    /// Starts the asynchronous login that the Login menu and MainForm_Load share. It returns at
    /// once, and EndLogin finishes the work on a pool thread.
    /// </summary>
    private void StartLogin(IUser user)
    {
      // Login runs on the pool thread; EndLogin is called when it returns or throws.
      LoginCallback callback = new LoginCallback(Login);
      AsyncCallback endLogin = new AsyncCallback(EndLogin);

      // Login runs on a thread-pool thread. The delegate itself is passed as the state so
      // EndLogin can call EndInvoke on it.
      callback.BeginInvoke(user, endLogin, callback);
    }
    #endregion
  }
}
