using System;
using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The GetLabel class is derived from the GetVersion class and 
  /// is implementing
  /// functionality similar to the get command for an explicit label
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class GetLabel: GetVersion
  {
    /// <summary>
    /// Constructs a GetLabel command object.
    /// </summary>
    /// <param name="Service"></param>
    public GetLabel(ServiceProvider Service)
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
        return "get label";
      }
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
    /// Label name.
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      // args[0] is the label name. It is handed to GetVersion as the version string, so the
      // service must accept a label wherever a version is accepted.
      if (args == null || args.Length == 0)
        throw new ArgumentNullException("args", "Invalid label name");

      return base.Execute(entry, options, args);
    }
  }
}
