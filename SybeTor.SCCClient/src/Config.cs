using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// Settings of the client, kept in an XML file under the user's application data folder.
  /// </summary>
  [ComVisible(false)]
  public class Config
  {
    public ConnectionStruct Connection;
    public LocalFilesStruct LocalFiles;
    public MainFormStruct MainForm;
    public SourceControlStruct SourceControl;
    public TraceStruct Trace;

    /// <summary>
    /// Creates the default settings, which let the programs start.
    /// </summary>
    public Config()
    {
      Connection.DefaultUser = Environment.UserName;
      Connection.DefaultDatabase = "";
      Connection.DefaultServiceURL = "http://localhost:8080/Repository.asmx";
      Connection.EndpointURL = "";
      Connection.Timeout = 30000;

      LocalFiles.WorkingFolder = Path.Combine(Folder, "WorkingFolder");
      LocalFiles.ExternalFileViewer = "";

      MainForm.ShowMainMenu = true;
      MainForm.ShowToolbar = true;
      MainForm.ShowLog = true;
      MainForm.ShowStatusbar = true;
      MainForm.ShowChangedItems = true;
      MainForm.ShowCheckedItems = true;
      MainForm.ShowMissedItems = true;
      MainForm.ShowUnknownItems = true;
      MainForm.ShowOthersItems = true;
      MainForm.RefreshTime = 300000;
      MainForm.FetchBy = 20;
      MainForm.RecognizePinnedItems = true;
      MainForm.Left = 100;
      MainForm.Top = 100;
      MainForm.Width = 800;
      MainForm.Height = 600;

      SourceControl.ExternalDiffUtility = "";
      SourceControl.HistoryReportTemplate = "";

      Trace.FileName = Path.Combine(Folder, "SCCClient.log");
      Trace.Level = TraceLevel.Warning;
    }

    /// <summary>
    /// Folder of the settings file.
    /// </summary>
    public static string Folder
    {
      get
      {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SybeTor");
      }
    }

    /// <summary>
    /// Reads the saved settings, or the defaults when none are saved. A working folder that is not
    /// mapped yet is created if need be and mapped to the repository root.
    /// </summary>
    public static Config Load()
    {
      Config config = new Config();
      string fileName = Path.Combine(Folder, FILE_NAME);

      if (File.Exists(fileName))
      {
        using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          config = (Config)serializer.Deserialize(stream);
        }
      }

      Descriptor root = Descriptor.GetInstance(config.LocalFiles.WorkingFolder);

      if (!root.Exists)
        root.RepositoryPath = "/";

      return config;
    }

    /// <summary>
    /// Writes the settings, for the next Load to read.
    /// </summary>
    public void Save()
    {
      Directory.CreateDirectory(Folder);

      using (Stream stream = new FileStream(Path.Combine(Folder, FILE_NAME), FileMode.Create))
      {
        serializer.Serialize(stream, this);
      }
    }

    private const string FILE_NAME = "SCCClient.config";
    private static XmlSerializer serializer = new XmlSerializer(typeof(Config));
  }

  /// <summary>
  /// Writes trace lines to the file that Config.Trace names, up to its level.
  /// </summary>
  [ComVisible(false)]
  public class Logger
  {
    public static void Info(string format, params object[] args)
    {
      Write(TraceLevel.Info, format, args);
    }

    private static void Write(TraceLevel level, string format, object[] args)
    {
      TraceStruct trace = Config.Load().Trace;

      if (trace.Level < level || trace.FileName == null || trace.FileName.Length == 0)
        return;

      lock (typeof(Logger))
      {
        using (StreamWriter writer = File.AppendText(trace.FileName))
        {
          writer.WriteLine("[{0}][{1}] {2}", DateTime.Now.ToString("G"), level, String.Format(format, args));
        }
      }
    }
  }
}
