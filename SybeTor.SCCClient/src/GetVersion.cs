using System;
using System.Collections;
using System.IO;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The GetVersion class is derived from the Get class and 
  /// is implementing
  /// functionality similar to the get command for an explicit version
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class GetVersion: Get
  {
    /// <summary>
    /// Constructs a Get command object.
    /// </summary>
    /// <param name="Service"></param>
    public GetVersion(ServiceProvider Service)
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
        return "get version";
      }
    }

    /// <summary>
    /// Retrieves a version of an entry from a repository.
    /// </summary>
    /// <param name="path">
    /// Path of the entry to retrieve. It identifies the entry
    /// within the repository.
    /// </param>
    /// <param name="version">
    /// Version of the entry to retrieve.
    /// </param>
    /// <param name="ticks">
    /// Returns a time stamp of the retrieved version.
    /// </param>
    protected override Stream GetStream(string path, string version, out long ticks)
    {
      return service.GetVersion(path, version, out ticks);
    }

    /// <summary>
    /// Executes Get version command. Retrieves a specific version of entries
    /// from a repository.
    /// </summary>
    /// <param name="entry">
    /// Entry owning charecteristics that limits entries to retrieve.
    /// For example, if <code>entry</code> is a folder then retrieved
    /// entries should belong to this folder.<br/>
    /// </param>
    /// <param name="options">
    /// Retrieval options.
    /// </param>
    /// <param name="args">
    /// Version.
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      // args[0] must be a version string, and a non-string value throws InvalidCastException.
      if (args == null || args.Length == 0)
        throw new ArgumentNullException("args", "Invalid version");

      string version = (string)args[0];
      ArrayList list = new ArrayList();

      if (entry.IsValid)
      {
        bool recursive = (options & CommandOptions.Recursive) != 0;
        // The list is opened at the requested version, so each processed entry carries that
        // version into GetStream.
        int count = service.OpenList(entry.Path, version, recursive, this.ListFilter);

        Iterate(entry, count, list, options);
      }
      
      return list;
    }
  }
}
