using System;
using System.IO;
using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Move class implements functionality similar to the move command
  /// of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Move: Command
  {
    /// <summary>
    /// Constructs a Move command object.
    /// </summary>
    /// <param name="Service"></param>
    public Move(ServiceProvider Service)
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
        return "move";
      }
    }

    /// <summary>
    /// Renames entry.
    /// </summary>
    /// <param name="entry">
    /// Entry to process.
    /// </param>
    /// <param name="options">
    /// Options controlling various aspects of this operation.
    /// </param>
    /// <param name="args">
    /// Any additional arguments.
    /// </param>
    public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
    {
      // args[0] is the new repository path. Anything that is not a string becomes null.
      service.Move(entry.Path, args[0] as string);
      return true;
    }

    /// <summary>
    /// Executes move command. Renames or move entry.
    /// </summary>
    /// <param name="entry">
    /// Entry owning charecteristics that limits entries to retrieve.
    /// For example, if <code>entry</code> is a folder then retrieved
    /// entries should belong to this folder.<br/>
    /// </param>
    /// <param name="options">
    /// Options controlling various aspects of this operation.
    /// </param>
    /// <param name="args">
    /// args[0] - string - new entry path, for entry to rename
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      if (args == null || args.Length == 0)
        throw new ArgumentNullException("args", "Invalid project name");

      ArrayList list = new ArrayList();

      if (entry.IsValid)
      {
        // The listing is non-recursive, and Math.Min(1, count) below processes at most the first
        // entry, which is taken to be the target itself.
        int count = service.OpenList(entry.Path, null, false, this.ListFilter);

        Iterate(null, Math.Min(1, count), list, options, args);
      }
      
      return list;
    }
  }
}
