using System;
using System.IO;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Diff class is derived from the Get class and is implementing
  /// functionality similar to the diff command of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Diff: Get
  {
    /// <summary>
    /// Constructs a Diff command object.
    /// </summary>
    /// <param name="Service"></param>
    public Diff(ServiceProvider Service)
      : base(Service)
    {
      // Only checked-out, shared and file entries are listed, so folders take the true branch
      // below only if this filter lets them through.
      ListFilter = localhost.FilterOptions.CHECKED | localhost.FilterOptions.SHARED | localhost.FilterOptions.FILE;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "diff";
      }
    }

    /// <summary>
    /// Retrieves an entry from a repository and determines a
    /// difference between with the working copy.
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
    /// <returns>
    /// true if a repository entry differ from the working copy.<br/>
    /// false otherwise.
    /// </returns>
    public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
    {
      // A synchronized file matches the server timestamps, so it is treated as unchanged without
      // downloading it.
      if (entry.IsSynchronized)
      {
        return false;
      }
      if (entry.IsFile)
      {
        long ticks;
        
        using (Stream stream = GetStream(entry.Path, entry.Version, out ticks))
        {
          // The working copy must exist. A missing local file makes FileStream throw
          // FileNotFoundException.
          using (Stream working = new FileStream(entry.LocalPath, FileMode.Open, FileAccess.Read))
          {
            return Utils.StreamHelper.IsDifferent(stream, working);
          }
        }
      }

      return true;
    }
  }
}
