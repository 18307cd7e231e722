using System;
using System.IO;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The UndoCheckOut class is derived from the Command class and 
  /// is implementing
  /// functionality similar to the Undo CheckOut command of the NetSccTool
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class UndoCheckOut: Command
  {
    /// <summary>
    /// Constructs a UndoCheckOut command object.
    /// </summary>
    /// <param name="Service"></param>
    public UndoCheckOut(ServiceProvider Service)
      : base(Service)
    {
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "undo check out";
      }
    }

    /// <summary>
    /// Cancels Check out of an entry from a repository.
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
      // Only entries checked out by the current client user are undone; all others are skipped.
      if(entry.IsCloaked || !entry.IsCheckedBy(service.Client.Name))
      {
        return false;
      }

      Descriptor descriptor = Descriptor.GetInstance(entry);

      if(!descriptor.Exists)
      {
        Directory.CreateDirectory(entry.IsFile ? entry.Parent : entry.LocalPath);
      }
      if(!entry.IsFile)
      {
        descriptor.RepositoryPath = entry.Path;
        return false;
      }
      
      long ticks;
      FileAttributes attributes = FileAttributes.Normal;
      // DelLocalCopies means the server copy is not downloaded. The local file is deleted instead,
      // after the undo.
      bool SkipCopy = (options & CommandOptions.DelLocalCopies) != 0;
      
      // A synchronized file already matches the server, so the silent undo only returns the
      // timestamp.
      if(entry.IsSynchronized || SkipCopy)
      {
        ticks = service.SilentUndoCheckOut(entry.Path);
      }
      else
      {

        if(entry.Exists)
        {
          attributes = File.GetAttributes(entry.LocalPath);
          File.SetAttributes(entry.LocalPath, FileAttributes.Normal);
        }
        
        using(Stream stream = service.UndoCheckOut(entry.Path, out ticks))
        {
          using(Stream newFile = new FileStream(entry.LocalPath, FileMode.Create))
          {
            Utils.StreamHelper.DoCopy(stream, newFile);
          }
        }
      }

      // Here entry.Exists is checked again after the undo, so any file still present is removed.
      if(SkipCopy)
      {
        if(entry.Exists)
        {
          File.Delete(entry.LocalPath);
        }
      }
      else
      {
        if((options & CommandOptions.MarkReadOnly) != 0)
        {
          // Unlike Get, the file becomes read-only without a check-out test, because it is no
          // longer checked out by this user.
          File.SetAttributes(entry.LocalPath, FileAttributes.ReadOnly);
        }
        else
        {
          File.SetAttributes(entry.LocalPath, attributes);
        }

        if((options & CommandOptions.SetCurrentTime) == 0)
          entry.Timestamp = ticks;
        else
          entry.Timestamp = DateTime.Now.ToFileTime();
      }
    
      // Removes only this user's name from checkedBy. Other users keep the entry checked out.
      entry.UpdateCheckoutState(false);

      return true;
    }
  }
}
