using System;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Pin class is derived from the GetVersion class and 
  /// is implementing
  /// functionality similar to the pin command for a version
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Pin: GetVersion
  {
    /// <summary>
    /// Constructs a Pin command object.
    /// </summary>
    /// <param name="Service"></param>
    public Pin(ServiceProvider Service)
      : base(Service)
    {
      ListFilter = localhost.FilterOptions.SHARED | localhost.FilterOptions.BINARY |
        localhost.FilterOptions.FILE | localhost.FilterOptions.FOLDER;
    }

    /// <summary>
    /// Name of the command.
    /// </summary>
    public override string Name
    {
      get
      {
        return "pin";
      }
    }

    /// <summary>
    /// Creates or replace a version pin.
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
      // The requested version is fetched locally first. If the fetch is skipped, for example
      // because the entry is cloaked, the pin is still applied.
      base.ProcessEntry(entry, options, args);

      // entry.Version holds the version from the list opened in GetVersion.Execute.
      service.Pin(entry.Path, entry.Version);
      entry.isPinned = true;

      return true;
    }
  }
}
