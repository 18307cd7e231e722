using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The List class implements functionality similar to the list command
  /// of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class List: Command
  {
    /// <summary>
    /// Constructs a List object.
    /// </summary>
    /// <param name="Service"></param>
    public List(ServiceProvider Service)
      : base(Service)
    {
      // Adds deleted entries to the base filter, so listings also show items that were removed.
      ListFilter |= localhost.FilterOptions.DELETED;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "list";
      }
    }

    /// <summary>
    /// Executes list command
    /// </summary>
    /// <param name="entry">
    /// Entry owning charecteristics that limits entries to retrieve.
    /// For example, if <code>entry</code> is a folder then retrieved
    /// entries should belong to this folder.<br/>
    /// </param>
    /// <param name="options">
    /// Command options.
    /// Specifies a recursion depth.
    /// </param>
    /// <param name="args">
    /// args[0] - filter:FilterOptions - list filter, current filter is
    /// replaced by values enumerated by filter parameter.
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      ArrayList list = new ArrayList();

      // An empty repository path is rejected as well as an invalid entry.
      if (entry.IsValid && (entry.Path.Length > 0))
      {
        localhost.FilterOptions filter = this.ListFilter;

        // A filter passed in args replaces the default completely; it is not combined with it.
        // This includes the DELETED flag.
        if ((args != null) && (args.Length > 0))
          filter = (localhost.FilterOptions)args[0];

        bool recursive = (options & CommandOptions.Recursive) != 0;
        int count = service.OpenList(entry.Path, null, recursive, filter);

        Iterate(entry, count, list, options);
      }
      return list;
    }
  }
}
