using System;
using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Label class implements functionality similar to the label command
  /// of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Label: Command
  {
    /// <summary>
    /// Constructs a Label command object.
    /// </summary>
    /// <param name="Service"></param>
    public Label(ServiceProvider Service)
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
        return "create label";
      }
    }

    /// <summary>
    /// Executes label command
    /// </summary>
    /// <param name="entry">
    /// Entry owning charecteristics that limits entries to retrieve.
    /// For example, if <code>entry</code> is a folder then retrieved
    /// entries should belong to this folder.<br/>
    /// </param>
    /// <param name="options">
    /// Command options.
    /// </param>
    /// <param name="args">
    /// args[0] - string - name of the label
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      // Only the given entry is labelled, with no recursion here. The returned list always holds
      // exactly that entry.
      if (args == null || args.Length == 0)
        throw new ArgumentNullException("args", "Invalid label name");
      
      service.CreateLabel(entry.Path, (string)args[0]);

      ArrayList list = new ArrayList();
      list.Add(entry);
      return list;
    }
  }
}
