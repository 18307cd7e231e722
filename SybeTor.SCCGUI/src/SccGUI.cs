/*
 * Exposes a COM class that answers source-control requests by showing modal dialogs and returning
 * what the user chose. A confirmed login is copied back into the user object, and its server and
 * name are saved as config defaults. Project selection, history, properties and settings each run
 * their dialog, and diffing goes to DiffUtils. The explorer is started from a path held in the
 * registry, with its connection details passed as quoted arguments. Service and entry arguments
 * are cast with `as` to ServiceProvider and Entry, so other implementations reach the dialogs as
 * null.
 */
namespace SybeTor.SCCGUI
{
  using System;
  using System.Runtime.InteropServices;
  using System.Diagnostics;
  using System.Text;
  using Microsoft.Win32;

  using SybeTor.SCCClient;
  using SybeTor.SCCDiff;

  /// <summary>
  /// The fixed GUID is the class's COM identity, and ClassInterfaceType.None means COM clients see
  /// only the ISccGUI members.
  /// </summary>
  [Guid("5AD2A1B4-8138-47fd-81B9-36E78D872D52")]
  [ClassInterface(ClassInterfaceType.None)]
  public class SccGUI : ISccGUI
  {
    #region ISccGUI Members

    public bool DoLogin(IUser user)
    {
      LoginDialog dlg = new LoginDialog();

      dlg.UserName = user.Name;
      dlg.ServiceURL = user.Server;

      if( System.Windows.Forms.DialogResult.OK == dlg.ShowDialog() )
      {
        user.Name = dlg.UserName;
        user.Password = dlg.Password;
        user.Server = dlg.ServiceURL;
        // Only the server and user name become saved defaults; the password stays in the user
        // object.
        Config config = Config.Load();
        config.Connection.DefaultServiceURL = user.Server;
        config.Connection.DefaultUser = user.Name;
        config.Save();
        return true;
      }

      return false;
    }

    public string DoSelectProject(IRepositoryServiceProvider Service, 
      ref bool flgNew, string newProjectName, string Title)
    {
      SelectProjectDialog dlg = new SelectProjectDialog(Title, Service as ServiceProvider);

      // With flgNew false the new-project option is disabled; otherwise newProjectName fills in
      // the project field.
      if( !flgNew )
        dlg.NewProject.Enabled = false;
      else 
        dlg.Project = newProjectName;

      dlg.Title = Title;

      if( System.Windows.Forms.DialogResult.OK == dlg.ShowDialog() )
      {
        flgNew = dlg.IsNew;
        return dlg.Project;
      }

      // An empty string means the dialog was cancelled, and flgNew is left as passed in.
      return "";
    }

    public bool VisualDiff(string BaseFile, string ComparedFile)
    {
      SybeTor.SCCDiff.DiffUtils diffUtil = new DiffUtils();
      return diffUtil.VisualDiffToHtml(BaseFile, ComparedFile);
    }

    public bool DoHistory(IRepositoryServiceProvider service, IEntry entry)
    {
      HistoryPeriodDialog period = new HistoryPeriodDialog();

      // Cancelling the period dialog skips the history dialog and reports no change.
      if( period.ShowDialog() == System.Windows.Forms.DialogResult.OK )
      {
      
        HistoryDialog dlg = new HistoryDialog(service as ServiceProvider, 
          entry as Entry, period.StartDate, period.EndDate);

        dlg.ShowDialog();

        return dlg.IsModified;
      }

      return false;
    }

    public void DoProperties(IRepositoryServiceProvider service, IEntry entry)
    {
      if( entry.IsFile )
      {
        FilePropertiesDialog dlg = new FilePropertiesDialog(entry as Entry);

        dlg.ShowDialog();
      }
      else
      {
        ProjectPropertiesDialog dlg = new ProjectPropertiesDialog(service as ServiceProvider, entry as Entry);

        // Only projects write a result back, and only on OK; the file dialog's outcome is ignored.
        if( System.Windows.Forms.DialogResult.OK == dlg.ShowDialog() )
          entry.IsCloaked = dlg.IsCloaked;
      }
    }

    public bool RunExplorer(IRepositoryServiceProvider service)
    {
      try
      {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(
          "SOFTWARE\\Sybetor\\SCCBridge");

        // A missing key, an empty value or any exception in this block all give false.
        if( key == null )
          return false;

        string file = (string)key.GetValue("SCCExplorer", "");

        key.Close();

        if( file.Length == 0 )
          return false;

        ProcessStartInfo startInfo = new ProcessStartInfo(file);

        // With no service the explorer starts without connection arguments. The password goes in
        // its environment, not on its command line, where other processes could read it.
        if( service != null )
        {
          IUser user = service.Client;

          startInfo.Arguments = String.Format(
            "{0} {1} {2} {3} {4}",
            QuoteArgument(user.Server),
            QuoteArgument(user.Name),
            QuoteArgument(""),
            QuoteArgument(user.Database),
            QuoteArgument(user.WorkingFolder));
          // EnvironmentVariables only apply to the started process when UseShellExecute is false.
          startInfo.UseShellExecute = false;
          startInfo.EnvironmentVariables["SYBETOR_PASSWORD"] = user.Password;
        }

        Process.Start(startInfo);

        return true;
      }
      catch
      {
        return false;
      }
    }

    public void Settings()
    {
      SettingsDialog dlg = new SettingsDialog();
      dlg.ShowDialog();
    }

    #endregion

    /// <summary>
    /// Backslashes stay literal unless they come before a quote. Before a quote each one is doubled
    /// and one more escapes the quote, so a\"b becomes "a\\\"b". A trailing run is doubled because
    /// the closing quote follows, so C:\dir\ becomes "C:\dir\\". Null gives "".
    /// </summary>
    private static string QuoteArgument(string value)
    {
      StringBuilder result = new StringBuilder("\"");
      int slashes = 0;

      if( value != null )
      {
        foreach( char c in value )
        {
          if( c == '\\' )
          {
            slashes++;
            continue;
          }

          if( c == '"' )
            result.Append('\\', slashes * 2 + 1);
          else
            result.Append('\\', slashes);

          slashes = 0;
          result.Append(c);
        }
      }

      result.Append('\\', slashes * 2);
      result.Append('"');

      return result.ToString();
    }
  }
}
