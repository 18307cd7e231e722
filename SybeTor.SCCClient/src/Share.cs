using System;
using System.IO;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// The Share class implements functionality similar to the share command
  /// of the scc.exe tool.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Share: Move
  {
    /// <summary>
    /// Constructs a Share object.
    /// </summary>
    /// <param name="Service"></param>
    public Share(ServiceProvider Service)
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
        return "share";
      }
    }

    /// <summary>
    /// Shares entry.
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
      // args[0] is the source project. The optional args[1] is the target project, which defaults
      // to an empty string.
      string Project = args[0] as string;
      string toProject = args.Length < 2 ? "" : Convert.ToString(args[1]);

      service.Share(Project, entry.Path, toProject);

      return true;
    }
  }
}
