using System;
using System.IO;
using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Recover class is derived from the Get class and 
  /// is implementing
  /// functionality similar to the Recover command of the NetSccTool
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Recover: Get
  {
    /// <summary>
    /// Constructs a Recover command object.
    /// </summary>
    /// <param name="Service"></param>
    public Recover(ServiceProvider Service)
      : base(Service)
    {
      // Deleted entries must be listed, because those are the ones being recovered.
      ListFilter |= localhost.FilterOptions.DELETED;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "recover";
      }
    }
    /// <summary>
    /// Recovers (non-destructive Undelete) an entry in a repository, then retrieves it as Get
    /// does.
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
      // The entry is undeleted on the server before its latest content is fetched, so a failure in
      // Recover stops the download. A project, or a file whose local copy is still up to date, is
      // recovered too, though Get writes nothing for it.
      service.Recover(entry.Path);
      entry.isDeleted = false;

      base.ProcessEntry(entry, options, args);

      return true;
    }

    /// <summary>
    /// Executes Recover command
    /// </summary>
    /// <param name="entry">
    /// Entry owning charecteristics that limits entries to retrieve.
    /// For example, if <code>entry</code> is a folder then retrieved
    /// entries should belong to this folder.<br/>
    /// </param>
    /// <param name="options">
    /// Options controlling retrieve operation.
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      ArrayList list = new ArrayList();

      if (entry.IsValid)
      {
        int count = service.OpenList(entry.Path, null, false, this.ListFilter);

        // Only the first listed entry is recovered, because the listing is non-recursive and
        // capped at one.
        Iterate(null, Math.Min(1, count), list, options);
      }
      
      return list;
    }
  }
}
