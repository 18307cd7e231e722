using System;
using System.IO;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Get class implements functionality similar to the get command
  /// of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Get: Command
  {
    /// <summary>
    /// Name of the current user.
    /// </summary>
    private string me;

    /// <summary>
    /// Constructs a Get command object.
    /// </summary>
    /// <param name="Service"></param>
    public Get(ServiceProvider Service)
      : base(Service)
    {
      me = Service.Client.Name;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "get";
      }
    }

    /// <summary>
    /// Retrieves the latest version of an entry from a repository.
    /// </summary>
    /// <param name="path">
    /// Path of the entry to retrieve. It identifies the entry
    /// within the repository.
    /// </param>
    /// <param name="version">
    /// Version of the entry to retrieve. It is ignored for this command.
    /// </param>
    /// <param name="ticks">
    /// Returns a time stamp of the retrieved version.
    /// </param>
    protected virtual Stream GetStream(string path, string version, out long ticks)
    {
      // Base Get ignores the version and always fetches the latest; subclasses override this to
      // pick a version or to recover first.
      return service.Get(path, out ticks);
    }

    /// <summary>
    /// Retrieves an entry from a repository.
    /// </summary>
    /// <param name="entry">
    /// Repository entry to process.
    /// </param>
    /// <param name="options">
    /// Options controlling various aspects of this operation.
    /// </param>
    /// <param name="args">
    /// Any additional arguments.
    /// </param>
    public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
    {
      // Cloaked entries are excluded from processing, so nothing is written and nothing is
      // reported as changed.
      if (entry.IsCloaked)
      {
        return false;
      }

      Descriptor descriptor = Descriptor.GetInstance(entry);
      
      // With no descriptor the target folder may not exist yet, and the FileStream below would
      // then fail.
      if (!descriptor.Exists)
      {
        Directory.CreateDirectory(entry.IsFile ? entry.Parent : entry.LocalPath);
      }
      if (entry.IsFile)
      {
        if (!entry.IsSynchronized)
        {
          long ticks;
          FileAttributes attributes;

          if (entry.Exists)
          {
            // A file checked out by this user alone is left alone unless OverwriteCheckedOutFiles
            // is set. If others also have it checked out, it is overwritten.
            if (((options & CommandOptions.OverwriteCheckedOutFiles) == 0) &&
              entry.IsCheckedByUserOnly(me))
            {
              return false;
            }
          
            // The original attributes are kept so they can be restored later. Normal is set first
            // because FileMode.Create fails on a read-only file.
            attributes = File.GetAttributes(entry.LocalPath);
            File.SetAttributes(entry.LocalPath, FileAttributes.Normal);
          }
          else
          {
            attributes = FileAttributes.Normal;
          }

          using (Stream stream = GetStream(entry.Path, entry.Version, out ticks))
          {
            using (Stream newFile = new FileStream(entry.LocalPath, FileMode.Create))
            {
              Utils.StreamHelper.DoCopy(stream, newFile);
            }
          }

          if ((options & CommandOptions.MarkReadOnly) != 0)
          {
            // Checked-out files stay writable even when MarkReadOnly is requested.
            if (entry.IsCheckedout)
            {
              File.SetAttributes(entry.LocalPath, FileAttributes.Normal);
            }
            else
            {
              File.SetAttributes(entry.LocalPath, FileAttributes.ReadOnly);
            }
          }
          else
          {
            File.SetAttributes(entry.LocalPath, attributes);
          }

          // The timestamp is what IsSynchronized later compares against. Using the current time
          // breaks that match with serverTimestamp.
          if ((options & CommandOptions.SetCurrentTime) == 0)
            entry.Timestamp = ticks;
          else
            entry.Timestamp = DateTime.Now.ToFileTime();

          return true;
        }
      }
      else
      {
        // For folders, this records the folder's repository path in its descriptor. Folders always
        // return false.
        descriptor.RepositoryPath = entry.Path;
      }

      return false;
    }
  }
}
