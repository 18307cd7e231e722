/*
 * Reads standard input one line at a time until it ends, and passes each verb to the one SccGUI,
 * CommandProcessor and User created at start, so whatever login or select sets stays in place for
 * later lines. Each line is cut into a verb, a first argument and the rest. Path verbs turn the
 * argument into an Entry through the User's working folder, and Print writes listings one entry
 * per line. An exception from any verb is printed, and the loop goes on.
 */
using System;
using System.IO;
using SybeTor.SCCClient;
using SybeTor.SCCClient.localhost;
using SybeTor.SCCGUI;

namespace SccHost
{
  /// <summary>
  /// Does the part of an IDE's source-control bridge: creates SccGUI and CommandProcessor as the
  /// bridge does and runs one of their calls for each line of standard input, a verb and its
  /// arguments (repository paths start with "/"):
  /// login, select, add LOCALPATH [COMMENT], get PATH, checkout PATH, checkin PATH [COMMENT],
  /// undo PATH, delete PATH, list PATH, history PATH, properties PATH, diff FILE1 FILE2,
  /// iscontrolled PATH, isdifferent PATH LOCALPATH, settings, explorer, logout.
  /// </summary>
  class Program
  {
    static void Main()
    {
      SccGUI gui = new SccGUI();
      CommandProcessor processor = new CommandProcessor();
      User user = new User();
      string line;

      while ((line = Console.ReadLine()) != null)
      {
        // The split makes at most three parts, so the rest keeps its spaces: "checkin /p/a.cs fix
        // the build" gives "/p/a.cs" and the comment "fix the build". A path therefore can't
        // contain a space. A blank line yields one empty word and falls to the unknown-verb
        // branch. A doubled space, as in "get  /p", leaves the argument empty.
        string[] words = line.Trim().Split(new char[] {' '}, 3);
        string arg = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";

        try
        {
          switch (words[0])
          {
            case "login":
              // The processor logs in only when DoLogin returns true, and the configuration is
              // loaded again for each login.
              if (gui.DoLogin(user))
              {
                processor.Login(user, Config.Load().Connection.Timeout);
                Console.WriteLine("logged in as {0} at {1}", user.Name, user.Server);
              }
              else
                Console.WriteLine("login cancelled");
              break;
            case "select":
              bool flgNew = true;
              // flgNew goes in as true and is passed by reference, so the printed value is
              // whatever the call leaves in it.
              string project = gui.DoSelectProject(processor.Service, ref flgNew, "", "Select a project");
              Console.WriteLine("selected \"{0}\", new: {1}", project, flgNew);
              break;
            case "add":
              // A path naming an existing folder is added as a directory; any other path is added
              // as a file, even if nothing exists there.
              FileSystemInfo local = Directory.Exists(arg) ? (FileSystemInfo)new DirectoryInfo(arg) : new FileInfo(arg);
              Print(processor.Add((Entry)local, CommandOptions.Recursive, rest, FileType.AUTO_DETECT));
              break;
            case "get":
              Print(processor.Get(Repository(user, arg), CommandOptions.Recursive));
              break;
            case "checkout":
              Print(processor.CheckOut(Repository(user, arg), CommandOptions.None, rest));
              break;
            case "checkin":
              Print(processor.CheckIn(Repository(user, arg), CommandOptions.None, rest));
              break;
            case "undo":
              Print(processor.UndoCheckOut(Repository(user, arg), CommandOptions.None));
              break;
            case "delete":
              Print(processor.Delete(Repository(user, arg), CommandOptions.None, false));
              break;
            case "list":
              Print(processor.List(Repository(user, arg), true, false));
              break;
            case "history":
              Console.WriteLine("modified: {0}", gui.DoHistory(processor.Service, Listed(processor, user, arg)));
              break;
            case "properties":
              gui.DoProperties(processor.Service, Listed(processor, user, arg));
              break;
            case "diff":
              // VisualDiff's result is inverted, so "different: True" means it returned false,
              // unlike isdifferent, which prints IsDifferent's result unchanged.
              Console.WriteLine("different: {0}", !gui.VisualDiff(arg, rest));
              break;
            case "iscontrolled":
              Console.WriteLine("controlled: {0}", processor.IsControlled(Repository(user, arg)));
              break;
            case "isdifferent":
              Console.WriteLine("different: {0}", processor.IsDifferent(arg, rest));
              break;
            case "settings":
              gui.Settings();
              break;
            case "explorer":
              Console.WriteLine("started: {0}", gui.RunExplorer(processor.Service));
              break;
            case "logout":
              processor.Logout();
              Console.WriteLine("logged out");
              break;
            default:
              Console.WriteLine("unknown verb \"{0}\"", words[0]);
              break;
          }
        }
        catch (Exception e)
        {
          Console.WriteLine("error: {0}", e.Message);
        }
      }
    }

    /// <summary>
    /// Each path verb builds its entry from the working folder of the shared User, as it stands
    /// after any earlier login.
    /// </summary>
    static Entry Repository(User user, string path)
    {
      return Entry.GetInstance(user.WorkingFolder, path);
    }

    /// <summary>
    /// The entry as the repository lists it, with its version and state.
    /// </summary>
    static Entry Listed(CommandProcessor processor, User user, string path)
    {
      // Only the first item that this listing yields is returned.
      IListIterator list = processor.List(Repository(user, path), false, false);

      list.MoveNext();
      return (Entry)list.Current;
    }

    static void Print(IListIterator list)
    {
      while (list.MoveNext())
      {
        IEntry entry = list.Current;
        string state = entry.IsCheckedout ? "checked out by " + String.Join(",", entry.CheckedBy) : "";

        // The path is left-aligned in 40 columns and the version in 3 after "v". ServerTimestamp
        // is read as a Windows file time and shown as local time in the general "G" form, followed
        // by the state and then the deleted and binary markers.
        Console.WriteLine("  {0,-40} v{1,-3} {2:G} {3}{4}{5}", entry.Path, entry.Version,
          DateTime.FromFileTime(entry.ServerTimestamp), state, entry.IsDeleted ? " deleted" : "", entry.IsBinary ? " binary" : "");
      }
    }
  }
}
