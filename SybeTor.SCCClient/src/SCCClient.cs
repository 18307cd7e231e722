using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Web.Services.Protocols;

using ICSharpCode.SharpZipLib.Zip;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// Interface to provide custom authentication context.
  /// </summary>
  [Guid("60D2BEB1-5B30-375F-816B-5A2D4C2AC51C")]
  public interface IUser
  {
    /// <summary>
    /// Gets or sets the SCC database.
    /// </summary>
    string Database { get; set; }

    /// <summary>
    /// Gets or sets the SCC server.
    /// </summary>
    string Server { get; set; }

    /// <summary>
    /// Gets or sets the user name.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    string Password { get; set; }

    /// <summary>
    /// Gets or sets the working folder.
    /// </summary>
    string WorkingFolder { get; set; }

    /// <summary>
    /// Gets or sets the source control URL.
    /// </summary>
    string EndpointUrl { get; set; }
  }

  /// <summary>
  /// Connection options.
  /// </summary>
  [ComVisible(false)]
  public struct ConnectionStruct
  {
    public string DefaultUser;
    public string DefaultDatabase;
    public string DefaultServiceURL;
    public string EndpointURL;

    /// <summary>
    /// Service timeout in milliseconds.
    /// </summary>
    public int Timeout;
  }

  /// <summary>
  /// Trace options.
  /// </summary>
  [ComVisible(false)]
  public struct TraceStruct
  {
    /// <summary>
    /// Trace file name.
    /// </summary>
    public String FileName;

    /// <summary>
    /// A trace level. It can be one of System.Diagnostics.TraceLevel values:<br/>
    /// Off, Error, Warning, Info or Verbose.
    /// </summary>
    public System.Diagnostics.TraceLevel Level;
  }

  /// <summary>
  /// The struct to store options of the "Local Files" additional dialog.
  /// </summary>
  [ComVisible(false)]
  public struct LocalFilesStruct
  {
    /// <summary>
    /// Default value for working folder.
    /// </summary>
    public String WorkingFolder;

    /// <summary>
    /// A struct field, so it is false unless set, like the other flags here.
    /// </summary>
    public bool UseReadOnly;
    
    public bool RemoveAfterDelete;
    
    public bool SetCurrentTime;

    /// <summary>
    /// Flag indicating if local copies are removed on application exit.
    /// </summary>
    public bool DeleteLocalCopies;

    /// <summary>
    /// File viewer options.
    /// </summary>
    public ExternalFileViewer FileViewer;

    /// <summary>
    /// Path to external file viewer.
    /// </summary>
    public String ExternalFileViewer;
  }

  /// <summary>
  /// The struct to store options of the main window.
  /// </summary>
  [ComVisible(false)]
  public struct MainFormStruct
  {
    // Some flags
    public bool ShowMainMenu;
    public bool ShowToolbar;
    public bool ShowLog;
    public bool ShowStatusbar;

    // Additional filters
    public bool ShowChangedItems;
    /// <summary>
    /// Like ShowChangedItems, these filters default to false when the struct is created with its
    /// default value.
    /// </summary>
    public bool ShowCheckedItems;
    public bool ShowDeletedItems;
    public bool ShowMissedItems;
    public bool ShowUnknownItems;
    public bool ShowOthersItems;

    // Auto refresh options
    public bool AutoRefreshList;
    /// <summary>
    /// Only meaningful while AutoRefreshList is set. Its unit is decided by the code that reads it.
    /// </summary>
    public int RefreshTime;

    // Default fetch options
    public int FetchBy;

    public bool RecognizePinnedItems;
    public bool ShowErrorDetails;

    // Window size
    public int Left;
    public int Top;
    public int Width;
    public int Height;
    /// <summary>
    /// Stored as an int rather than an enum type, so any integer can be saved here.
    /// </summary>
    public int WindowState;
  }

  /// <summary>
  /// The struct to store SCC options.
  /// </summary>
  [ComVisible(false)]
  public struct SourceControlStruct
  {
    // Check-out options
    public bool AlwaysRecursiveOnProject;
    /// <summary>
    /// The misspelt names are kept as they are, since saved settings may refer to fields by name.
    /// </summary>
    public bool UseSilientCheckOut;
    public bool UseSilientCheckIn;
    public bool DoCheckOutBeforeEdit;
    public bool KeepCheckedOut;
    public string ExternalDiffUtility;
    public string HistoryReportTemplate;
    public bool OverwriteCheckedoutFiles;
  }

  /// <summary>
  /// Command processor.
  /// </summary>
  /// <param name="entry">
  /// Entry to process.
  /// </param>
  /// <param name="options">
  /// Command options. It is a combination of values of CommandOptions enumeration.
  /// </param>
  /// <param name="args">
  /// Environment arguments.
  /// </param>
  /// <returns>
  /// Returns true to continue processing of an entry.
  /// </returns>
  [ComVisible(false)]
  public delegate bool ProcessEntryCallback(
    Entry entry, CommandOptions options, params object[] args);

  /// <summary>
  /// Options of a command.
  /// </summary>
  [Flags]
  [ComVisible(false)]
  public enum CommandOptions
  {
    None = 0,
    Recursive = 1,
    MarkReadOnly = 2,
    SetCurrentTime = 4,
    DelLocalCopies = 8,
    OverwriteCheckedOutFiles = 16,
    KeepCheckedOut = 32,
    NotUpdateTimestamps = 64,
    Quiet = 128
  }

  /// <summary>
  /// How a file is opened for viewing.
  /// </summary>
  [ComVisible(false)]
  public enum ExternalFileViewer
  {
    /// <summary>
    /// The program the system associates with the file.
    /// </summary>
    Associated = 0,

    /// <summary>
    /// The program named by LocalFilesStruct.ExternalFileViewer.
    /// </summary>
    External = 1
  }

  /// <summary>
  /// Called with null entries and the total first, then with each fetched package; false stops the
  /// fetch.
  /// </summary>
  [ComVisible(false)]
  public delegate bool FetchedEntryEventHandler(Command command, IEntry[] entries, int total);

  [ComVisible(false)]
  public delegate void CommandQueueEventHandler(object sender, CommandQueueEventArgs e);

  /// <summary>
  /// Command.Execute of one entry, to run it asynchronously.
  /// </summary>
  [ComVisible(false)]
  public delegate ArrayList CommandExecuteCallback(Entry entry, CommandOptions options, object[] args);

  // delegate to Invalidate() for view
  internal delegate void InvalidateDelegate();
}

namespace SybeTor.SCCClient.localhost
{
  /// <summary>
  /// The XML namespace must match the one the web service uses for this type, or SOAP values will
  /// not bind to it.
  /// </summary>
  [XmlTypeAttribute(Namespace="http://sccbridge.example/SCCBridge")]
  public enum FileType
  {
    /// <summary>
    /// AUTO_DETECT is 0, so a default FileType value asks for detection rather than a fixed text or
    /// binary kind.
    /// </summary>
    AUTO_DETECT = 0,
    TEXT = 1,
    BINARY = 2
  }

  /// <summary>
  /// Unknown is 0, so a default or unset pin state reads as Unknown, neither pinned nor unpinned.
  /// </summary>
  [XmlTypeAttribute(Namespace="http://sccbridge.example/SCCBridge")]
  public enum PinState
  {
    Unknown = 0,
    Pinned = 1,
    Unpinned = 2
  }

  /// <summary>
  /// Flags enum: each member is a distinct bit, so several filters can be combined with bitwise OR,
  /// e.g. DELETED | PINNED is 0x11. Keep new values to unused single bits.
  /// </summary>
  [FlagsAttribute]
  [XmlTypeAttribute(Namespace="http://sccbridge.example/SCCBridge")]
  public enum FilterOptions
  {
    DELETED = 0x1,
    CHECKED = 0x2,
    SHARED = 0x4,
    BINARY = 0x8,
    PINNED = 0x10,
    FILE = 0x20,
    FOLDER = 0x40
  }
}
