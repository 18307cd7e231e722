using System;
using System.Collections;
using System.Diagnostics;
using SybeTor.SCCClient;

namespace SybeTor.RepositoryExplorer
{
  public partial class MainForm
  {
    // delegates to update the views on the UI thread
    internal delegate void UpdateListView(ArrayList entries);
    internal delegate void UpdateTreeView(string Path, ArrayList entries);
    // delegate to write progress into the log on the UI thread
    private delegate void ProgressCallback(string message);

    /// <summary>
    /// Opens a file with the viewer that the settings choose: an external program, or the system's
    /// handler for the file. The file is got first when it has no local copy. An edit, when the
    /// settings ask to check out before edit, checks the file out, waits for the editor and checks
    /// it in again, off the UI thread.
    /// </summary>
    private void OpenEntry(Entry entry, bool edit)
    {
      CommandOptions options = 0;

      if (config.LocalFiles.UseReadOnly)
        options |= CommandOptions.MarkReadOnly;

      if (config.LocalFiles.SetCurrentTime)
        options |= CommandOptions.SetCurrentTime;

      bool checkOut = edit && config.SourceControl.DoCheckOutBeforeEdit;

      // An edit that checks out updates the list itself. A list started here as well could run on
      // the session at the same time as its check-out, and take the check-out's listing.
      if (!entry.Exists)
      {
        cmdGet.ProcessEntry(entry, options);
        if (!checkOut)
          UpdateEntry(entry);
      }

      ProcessStartInfo info;

      if ((ExternalFileViewer.External == config.LocalFiles.FileViewer) && (0 < config.LocalFiles.ExternalFileViewer.Length))
        info = new ProcessStartInfo(config.LocalFiles.ExternalFileViewer, "\"" + entry.LocalPath + "\"");
      else
        info = SybeTor.Utils.ShellHelper.OpenInfo(entry.LocalPath);

      if (checkOut)
      {
        EditCallback callback = new EditCallback(Edit);

        callback.BeginInvoke(entry, info, new AsyncCallback(EndEdit), callback);
      }
      else
        Process.Start(info);
    }
  }
}
