namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Unpin class is derived from the Get class and 
  /// is implementing
  /// functionality similar to the Unpin command of the NetSccTool
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Unpin: Get
  {
    /// <summary>
    /// Constructs a Unpin command object.
    /// </summary>
    /// <param name="Service"></param>
    public Unpin(ServiceProvider Service)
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
        return "unpin";
      }
    }

    /// <summary>
    /// Releases a version pin.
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
      // The latest version is fetched before the pin is released on the server, and both steps run
      // even when the fetch is skipped.
      base.ProcessEntry(entry, options, args);

      service.Unpin(entry.Path);
      entry.isPinned = false;

      return true;
    }
  }
}
