using System.Collections;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The History class implements functionality similar to the history
  /// command of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class History: Command
  {
    /// <summary>
    /// Constructs a History command object.
    /// </summary>
    /// <param name="Service"></param>
    public History(ServiceProvider Service)
      : base(Service)
    {
      ListFilter = localhost.FilterOptions.CHECKED | localhost.FilterOptions.SHARED |
        localhost.FilterOptions.BINARY | localhost.FilterOptions.PINNED |
        localhost.FilterOptions.FILE | localhost.FilterOptions.FOLDER;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "history";
      }
    }

    /// <summary>
    /// Executes history command.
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
    /// args[0] - version - start version<br/>
    /// args[1] - endVersion - end version<br/>
    /// Command results in the list of entries with versions greater than 
    /// the version specified and less than the endVersion specified.
    /// </param>
    /// <returns>
    /// An array of Entry objects identifies affected entries.
    /// </returns>
    public override ArrayList Execute(Entry entry, CommandOptions options, params object[] args)
    {
      ArrayList list = new ArrayList();

      if (entry.IsValid)
      {
        // -1 means no bound. A start or end version may each be given alone, but each must be a
        // boxed long, or the cast throws.
        long version = -1;
        long endVersion = -1;

        if (args != null)
        {
          if (args.Length > 0)
            version = (long)args[0];
          if (args.Length > 1)
            endVersion = (long)args[1];
        }

        bool recursive = (options & CommandOptions.Recursive) != 0;
        int count = service.OpenHistory(entry.Path, recursive, version, endVersion);

        // Passes null as the root, unlike List and GetVersion, so history entries keep the paths
        // the server returns.
        Iterate(null, count, list, options);
      }

      return list;
    }
  }
}
