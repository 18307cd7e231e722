/*
 * Starts the Repository Explorer through MainForm.Main with command-line arguments and drives it
 * through menus and dialogs. A Dialogs queue acts on each form in turn while the program runs, and
 * the last step closes the main form. The helpers read MainForm's private fields by reflection,
 * and they post menu clicks with BeginInvoke so that the step returns before any dialog the click
 * opens. Steps return false to poll until the tree, list or log reaches the expected state and no
 * command is running. Projects are set up beforehand through CommandProcessor logins from Bridge,
 * and the results are checked against the service afterwards.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SybeTor.RepositoryExplorer;
using SybeTor.SCCClient;
using SybeTor.SCCClient.localhost;
using Xunit;

namespace SybeTor.Tests
{
  /// <summary>
  /// The Repository Explorer's jobs, from the program's own start, driven through its menus.
  /// </summary>
  public class ExplorerTests
  {
    static T Field<T>(Form form, string name)
    {
      // Looks up a non-public instance field of MainForm by name. A misspelt name makes GetField
      // return null, and the GetValue call then throws.
      return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    static void Menu(Form form, string name)
    {
      // A disabled item fails the assertion inside the step. Dialogs stores that failure and
      // rethrows it when disposed.
      MenuItem item = Field<MenuItem>(form, name);
      Assert.True(item.Enabled, name + " is disabled");
      form.BeginInvoke(new MethodInvoker(item.PerformClick));
    }

    /// <summary>Clicks a toolbar button.</summary>
    static void Toolbar(Form form, string name)
    {
      ToolBarButton button = Field<ToolBarButton>(form, name);
      // ToolBarButton has no PerformClick, so the form's own toolbar handler is invoked with the
      // button's parent toolbar as sender and an event args that names the button.
      MethodInfo click = typeof(MainForm).GetMethod("tbMain_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance);
      form.BeginInvoke(new MethodInvoker(() => click.Invoke(form, new object[] { button.Parent, new ToolBarButtonClickEventArgs(button) })));
    }

    static string Log(Form form)
    {
      return Field<RichTextBox>(form, "rtbMessageBox").Text;
    }

    static ListView List(Form form)
    {
      return Field<ListView>(form, "CurrentFolderList");
    }

    static TreeView Tree(Form form)
    {
      return Field<TreeView>(form, "WorkingFolderTree");
    }

    /// <summary>Whether the tree shows a project; selects it when it does.</summary>
    static bool Open(Form form, string path)
    {
      // Walks down from the root node one path segment per level. The ?. keeps node null once a
      // segment is missing, so a tree that is not yet loaded returns false and the step polls
      // again.
      TreeNode node = Tree(form).Nodes.Count == 0 ? null : Tree(form).Nodes[0];
      foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        node = node?.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == part);
      if (node == null) return false;
      // Assigns the selection only when it differs, so repeated polling does not set the same node
      // on each tick.
      if (Tree(form).SelectedNode != node) Tree(form).SelectedNode = node;
      return true;
    }

    /// <summary>The list's rows as "name|version|status".</summary>
    static string[] Rows(Form form)
    {
      // Takes columns 0, 1 and 3, for example "a.cs|1|Missing". An unversioned file gives
      // "mine.txt||Unknown file".
      return List(form).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[3].Text).ToArray();
    }

    /// <summary>Selects rows of the list by name, as a user does before a command.</summary>
    static void Select(Form form, params string[] names)
    {
      // Focus decides which pane a command acts on. With the list active, miProperties opens
      // FilePropertiesDialog for the selected file; with the tree active, it opens
      // ProjectPropertiesDialog.
      form.ActiveControl = List(form);
      // Sets Selected on every item, which also clears any row not named.
      foreach (ListViewItem item in List(form).Items) item.Selected = names.Contains(item.Text);
    }

    /// <summary>No command runs: the stop panel is idle (reading the log while a command writes to it is not safe).</summary>
    static bool Idle(Form form)
    {
      // sbStop switches to Text style while a command runs, so any other style means idle.
      return Field<StatusBarPanel>(form, "sbStop").Style != StatusBarPanelStyle.Text;
    }

    /// <summary>Fills the login dialog for a user of the stand-in and clicks OK.</summary>
    static void LogIn(Form dialog, string user, string password)
    {
      Dialogs.Set(dialog, "tbUserName", user);
      Dialogs.Set(dialog, "tbPassword", password);
      Dialogs.Set(dialog, "tbServiceURL", Bridge.Url);
      Dialogs.Click(dialog, "buttonOK");
    }

    static string[] Start(params string[] args)
    {
      // The arguments used here are the service URL, the user, the password, an empty fourth value
      // and the working folder. After a run, the working folder is found saved in Config.
      MainForm.Main(args);
      return args;
    }

    static string AddProject(User user, params string[] files)
    {
      CommandProcessor processor = Bridge.Login(user);
      // Eight hex characters of a new Guid keep each test's project apart from the others.
      string name = "e" + Guid.NewGuid().ToString("N").Substring(0, 8);
      Directory.CreateDirectory(Path.Combine(user.WorkingFolder, name));
      foreach (string file in files) Bridge.Write(Path.Combine(user.WorkingFolder, name), file, file + " v1\n");
      // Adds the folder recursively, and the returned iterator is stepped to its end before the
      // path is returned.
      IListIterator added = processor.Add((Entry)new DirectoryInfo(Path.Combine(user.WorkingFolder, name)), CommandOptions.Recursive, "added", FileType.AUTO_DETECT);
      while (added.MoveNext()) { }
      // This is the repository path with a leading slash. Callers strip the slash with
      // Substring(1) to get the local folder name.
      return "/" + name;
    }

    [Fact]
    public void StartLoggedInOrBareLogOutAndInAgainAndAWrongPasswordIsLogged()
    {
      string folder = Bridge.Folder("explorer"), project = AddProject(Bridge.User(), "a.txt");
      using (new Dialogs()
        .On("MainForm", f =>
        {
          // Waits until the root listing has finished before asserting anything.
          if (Tree(f).Nodes.Count == 0 || !Log(f).Contains("list of \"/\": Done")) return false;
          Assert.Equal("Root", Tree(f).Nodes[0].Text);
          // Login stays disabled while a session is open.
          Assert.False(Field<MenuItem>(f, "miLogin").Enabled);
          return Open(f, project);
        })
        .On("MainForm", f =>
        {
          if (Rows(f).Length == 0 || !Idle(f)) return false;
          Menu(f, "miLogout");
          return true;
        })
        .On("MainForm", f =>
        {
          // Logging out empties the tree; this step waits for that and for the log line.
          if (Tree(f).Nodes.Count != 0 || !Log(f).Contains("logout: Done")) return false;
          Menu(f, "miLogin");
          return true;
        })
        .On("LoginDialog", f => LogIn(f, "alice", "secret"))
        .On("MainForm", f =>
        {
          // The log is read only when idle. The text after the last "login: Done" holds just the
          // listing that followed the new login, not the one from the start.
          string relisted = Idle(f) ? Log(f).Substring(Log(f).LastIndexOf("login: Done")) : "";
          if (!relisted.Contains("list of") || Tree(f).Nodes.Count == 0) return false;
          Assert.Contains("list of \"/\": Done", relisted);
          Assert.Contains(project.Substring(1), Tree(f).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
          return Open(f, "/");
        })
        .On("MainForm", f =>
        {
          if (!Idle(f)) return false;
          Assert.Contains(project.Substring(1), List(f).Items.Cast<ListViewItem>().Select(i => i.Text));
          f.Close();
          return true;
        }))
        Start(Bridge.Url, "alice", "secret", "", folder);
      // The fifth argument of the first run was saved as the working folder.
      Assert.Equal(folder, Config.Load().LocalFiles.WorkingFolder);

      using (new Dialogs()
        .On("MainForm", f =>
        {
          // The second run passes a wrong password and no working folder, and the failed login
          // appears in the log.
          if (!Log(f).Contains("login: Invalid user name or password")) return false;
          Assert.Equal(0, Tree(f).Nodes.Count);
          Assert.False(Field<MenuItem>(f, "miLogout").Enabled);
          Menu(f, "miLogin");
          return true;
        })
        .On("LoginDialog", f => LogIn(f, "bob", "hunter2"))
        .On("MainForm", f =>
        {
          if (Tree(f).Nodes.Count == 0) return false;
          f.Close();
          return true;
        }))
        Start(Bridge.Url, "alice", "wrong");
    }
  
    [Fact]
    public void BrowseFilterSortGetCheckOutCheckInAndUndo()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      string project = AddProject(alice, "b.txt", "a.cs", "c.txt");
      // bob checks out c.txt, so alice's list shows it as checked by bob.
      Bridge.Login(bob).CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/c.txt"), CommandOptions.None, "").MoveNext();
      string folder = Bridge.Folder("browse"), local = Path.Combine(folder, project.Substring(1));
      // A local file that was never added should be listed as an unknown file.
      Bridge.Write(local, "mine.txt", "not added\n");

      using (new Dialogs()
        .On("MainForm", f =>
        {
          if (!Open(f, project) || Rows(f).Length < 4) return false;
          // The rows are sorted before comparing, since their order is not checked until sorting
          // by name is chosen.
          Assert.Equal(new[] { "a.cs|1|Missing", "b.txt|1|Missing", "c.txt|1|Checked by bob; missing", "mine.txt||Unknown file" }, Rows(f).OrderBy(r => r));
          Menu(f, "miSortByName");
          Menu(f, "miList");
          // Toggling miShowUnknown hides mine.txt after the refresh, which leaves three rows.
          Menu(f, "miShowUnknown");
          Menu(f, "miRefresh");
          return true;
        })
        .On("MainForm", f =>
        {
          if (Rows(f).Length != 3) return false;
          Assert.Equal(new[] { "a.cs", "b.txt", "c.txt" }, List(f).Items.Cast<ListViewItem>().Select(i => i.Text));
          Assert.Equal(View.List, List(f).View);
          Menu(f, "miSelectAll");
          return true;
        })
        .On("MainForm", f =>
        {
          Assert.Equal(3, List(f).SelectedItems.Count);
          // Inverting a full selection of three leaves none selected.
          Menu(f, "miInvertSelection");
          Menu(f, "miDetails");
          return true;
        })
        .On("MainForm", f =>
        {
          Assert.Equal(0, List(f).SelectedItems.Count);
          Select(f, "a.cs", "b.txt");
          Menu(f, "miGetLatestVersion");
          return true;
        })
        .On("GetDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          // After the get, the status column is empty because the file is now present.
          if (!Rows(f).Contains("a.cs|1|") || !Idle(f)) return false;
          Select(f, "a.cs");
          Menu(f, "miCheckOut");
          return true;
        })
        .On("CommonCommandDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("a.cs|1|Checked by alice") || !Idle(f)) return false;
          // Changes the local copy so that the check-in with comment "second" creates version 2.
          // The comment is checked as bob at the end.
          File.WriteAllText(Path.Combine(local, "a.cs"), "a.cs v2\n");
          Select(f, "a.cs");
          Menu(f, "miCheckIn");
          return true;
        })
        .On("CommonCommandDialog", f => { Dialogs.Set(f, "tbComments", "second"); Dialogs.Click(f, "buttonOK"); })
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("a.cs|2|") || !Idle(f)) return false;
          Select(f, "b.txt");
          Menu(f, "miCheckOut");
          return true;
        })
        .On("CommonCommandDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("b.txt|1|Checked by alice") || !Idle(f)) return false;
          // This local change is discarded by the undo; the end of the test expects "b.txt v1\n".
          File.WriteAllText(Path.Combine(local, "b.txt"), "scratch\n");
          Select(f, "b.txt");
          // Undo opens no dialog, so the next step is on the main form again.
          Menu(f, "miUndoCheckOut");
          return true;
        })
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("b.txt|1|") || !Idle(f)) return false;
          Menu(f, "miUpOneLevel");
          return true;
        })
        .On("MainForm", f =>
        {
          if (Tree(f).SelectedNode.Text != "Root") return false;
          f.Close();
          return true;
        }))
        Start(Bridge.Url, "alice", "secret", "", folder);

      Assert.Equal("b.txt v1\n", File.ReadAllText(Path.Combine(local, "b.txt")));
      // Lists a.cs through the service as bob and reads the check-in comment from the first entry.
      Assert.Equal("second", ((Entry)new SybeTor.SCCClient.List((ServiceProvider)Bridge.Login(bob).Service).Execute(Entry.GetInstance(bob.WorkingFolder, project + "/a.cs"), CommandOptions.None)[0]).Comment);
    }

    [Fact]
    public void AddANewFileAndAProjectDeleteRecoverAndDestroy()
    {
      User alice = Bridge.User();
      string project = AddProject(alice, "a.txt", "b.txt");
      string folder = Bridge.Folder("change"), local = Path.Combine(folder, project.Substring(1));
      Bridge.Write(local, "new.txt", "new\n");
      ServiceProvider service = (ServiceProvider)Bridge.Login(alice).Service;
      string log = null;

      using (new Dialogs()
        .On("MainForm", f =>
        {
          if (!Open(f, project) || !Rows(f).Contains("new.txt||Unknown file")) return false;
          Select(f, "new.txt");
          Menu(f, "miAddToRepository");
          return true;
        })
        .On("CommonCommandDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("new.txt|1|") || !Idle(f)) return false;
          // With the tree active, the new project is created under the selected project and then
          // shows up as a row.
          f.ActiveControl = Tree(f);
          Menu(f, "miCreateNewProject");
          return true;
        })
        .On("NewProjectDialog", f => { Dialogs.Set(f, "tbProjectName", "fresh"); Dialogs.Click(f, "buttonOK"); })
        .On("MainForm", f =>
        {
          if (!Rows(f).Any(r => r.StartsWith("fresh|")) || !Idle(f)) return false;
          Select(f, "a.txt");
          Menu(f, "miRepositoryDelete");
          return true;
        })
        .On("DeleteDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          if (Rows(f).Any(r => r.StartsWith("a.txt|")) || !Idle(f)) return false;
          // Showing removed items followed by a toolbar refresh brings back the deleted a.txt with
          // status Deleted.
          Menu(f, "miShowRemoved");
          Toolbar(f, "tbtnRefresh");
          return true;
        })
        .On("MainForm", f =>
        {
          if (!Rows(f).Any(r => r.StartsWith("a.txt|1|Deleted"))) return false;
          Select(f, "a.txt");
          // Recover opens no dialog.
          Menu(f, "miRecover");
          return true;
        })
        .On("MainForm", f =>
        {
          if (!Rows(f).Contains("a.txt|1|") || !Idle(f)) return false;
          Select(f, "b.txt");
          Menu(f, "miRepositoryDelete");
          return true;
        })
        .On("DeleteDialog", f =>
        {
          // A permanent and local delete leaves b.txt uncontrolled, as checked after the run.
          Dialogs.Get<CheckBox>(f, "cbPermanently").Checked = true;
          Dialogs.Get<CheckBox>(f, "cbDeleteLocally").Checked = true;
          Dialogs.Click(f, "buttonOK");
        })
        .On("MainForm", f => !Rows(f).Any(r => r.StartsWith("b.txt|")) && Idle(f) && Open(f, project + "/fresh"))
        .On("MainForm", f =>
        {
          // The new project fresh is empty, so its list has no rows.
          if (Rows(f).Length != 0 || !Idle(f)) return false;
          // The log is copied before the form closes so it can be checked after Start returns.
          log = Log(f);
          f.Close();
          return true;
        }))
        Start(Bridge.Url, "alice", "secret", "", folder);

      Assert.DoesNotContain("] list: ", log);
      Assert.True(service.IsControlled(project + "/new.txt"));
      Assert.True(service.IsControlled(project + "/fresh"));
      Assert.True(service.IsControlled(project + "/a.txt"));
      Assert.False(service.IsControlled(project + "/b.txt"));
      // Creating the project also created its local folder.
      Assert.True(Directory.Exists(Path.Combine(local, "fresh")));
    }

    /// <summary>Chooses a project in SelectProjectDialog once its tree shows it, and its listing is done.</summary>
    static bool Choose(Form f, string project)
    {
      TreeView tree = Dialogs.Get<TreeView>(f, "Projects");
      // Matches only the direct children of the first node, comparing "/" plus the node text with
      // the project path.
      TreeNode node = tree.Nodes.Count == 0 ? null : tree.Nodes[0].Nodes.Cast<TreeNode>().FirstOrDefault(n => "/" + n.Text == project);
      // Waits while the dialog is busy, because closing it then would abort its command.
      if (node == null || Dialogs.Busy(f)) return false;
      if (tree.SelectedNode != node)
      {
        tree.SelectedNode = node;
        // After selecting, the step returns false so that OK is clicked on a later tick, once the
        // selection is in place.
        return false;
      }
      Dialogs.Click(f, "OK");
      return true;
    }

    [Fact]
    public void MoveShareBranchHistoryLabelAndProperties()
    {
      User alice = Bridge.User();
      CommandProcessor processor = Bridge.Login(alice);
      // other is an empty project used as the target of the move and the share.
      string project = AddProject(alice, "m.txt", "s.txt", "l.txt"), other = AddProject(alice);
      string folder = Bridge.Folder("more"), local = Path.Combine(folder, project.Substring(1));
      ServiceProvider service = (ServiceProvider)processor.Service;
      Entry labeled = Entry.GetInstance(alice.WorkingFolder, project + "/l.txt");
      bool cloaked = false;

      using (new Dialogs()
        .On("MainForm", f =>
        {
          if (!Open(f, project) || Rows(f).Length < 3) return false;
          Select(f, "m.txt");
          Menu(f, "miMoveToProject");
          return true;
        })
        .On("SelectProjectDialog", f => Choose(f, other))
        .On("MainForm", f =>
        {
          // The move is done when m.txt leaves this list; it is found under other at the end of
          // the test.
          if (Rows(f).Any(r => r.StartsWith("m.txt|")) || !Idle(f)) return false;
          Select(f, "s.txt");
          Menu(f, "miShare");
          return true;
        })
        .On("SelectProjectDialog", f => Choose(f, other))
        .On("MainForm", f =>
        {
          // The share is confirmed on the service directly, since it changes the other project.
          if (!service.IsControlled(other + "/s.txt") || !Idle(f)) return false;
          Select(f, "s.txt");
          // Branching the shared s.txt leaves it unshared with action Branched, as checked at the
          // end.
          Menu(f, "miBranch");
          return true;
        })
        .On("CommonCommandDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("MainForm", f =>
        {
          if (!Idle(f)) return false;
          Select(f, "l.txt");
          Menu(f, "miHistory");
          return true;
        })
        .On("HistoryPeriodDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("HistoryDialog", f =>
        {
          // l.txt has a single version, so the history shows one row.
          if (Dialogs.Get<ListView>(f, "HistoryList").Items.Count != 1) return false;
          Dialogs.Click(f, "buttonClose");
          return true;
        })
        .On("MainForm", f =>
        {
          f.ActiveControl = Tree(f);
          Menu(f, "miCreateLabel");
          return true;
        })
        .On("LabelNameDialog", f => { Dialogs.Set(f, "tbLabelName", "rel"); Dialogs.Click(f, "buttonOK"); })
        .On("MainForm", f =>
        {
          if (!Idle(f)) return false;
          // Creates version 2 of l.txt outside the explorer. Getting label "rel" must then restore
          // the v1 text, as checked at the end.
          processor.CheckOut(labeled, CommandOptions.None, "").MoveNext();
          File.WriteAllText(labeled.LocalPath, "l.txt v2\n");
          processor.CheckIn(labeled, CommandOptions.None, "").MoveNext();
          f.ActiveControl = Tree(f);
          Menu(f, "miGetLabeledVersion");
          return true;
        })
        .On("GetLabelDialog", f => { Dialogs.Set(f, "tbLabelName", "rel"); Dialogs.Click(f, "buttonOK"); })
        .On("MainForm", f =>
        {
          if (!File.Exists(Path.Combine(local, "l.txt")) || !Idle(f)) return false;
          Select(f, "l.txt");
          Menu(f, "miProperties");
          return true;
        })
        .On("FilePropertiesDialog", f => { Dialogs.Get<CheckBox>(f, "cbDeleted").Checked = true; Dialogs.Click(f, "buttonOK"); })
        .On("MainForm", f =>
        {
          // Marking the file deleted in its properties takes l.txt out of control on the service.
          if (service.IsControlled(project + "/l.txt") || !Idle(f)) return false;
          f.ActiveControl = Tree(f);
          Menu(f, "miProperties");
          return true;
        })
        .On("ProjectPropertiesDialog", f =>
        {
          // Polls until the dialog has finished collecting file information; its confirming button
          // is named button1.
          if (Dialogs.Get<System.Windows.Forms.Label>(f, "lblFilesInfo").Text.Contains("Collecting")) return false;
          Dialogs.Get<CheckBox>(f, "cbCloakedProject").Checked = true;
          Dialogs.Click(f, "button1");
          return true;
        })
        .On("MainForm", f =>
        {
          // The cloak is read from the project's Entry in the explorer's working folder.
          cloaked = Field<TreeView>(f, "WorkingFolderTree").SelectedNode != null && Entry.GetInstance(folder, project).IsCloaked;
          if (!cloaked) return false;
          f.Close();
          return true;
        }))
        Start(Bridge.Url, "alice", "secret", "", folder);

      Assert.True(service.IsControlled(other + "/m.txt"));
      Entry branched = (Entry)new SybeTor.SCCClient.List(service).Execute(Entry.GetInstance(alice.WorkingFolder, project + "/s.txt"), CommandOptions.None)[0];
      Assert.False(branched.IsShared);
      Assert.Equal("Branched", branched.Action);
      Assert.Equal("l.txt v1\n", File.ReadAllText(Path.Combine(local, "l.txt")));
      Assert.True(cloaked);
    }

    [Fact]
    public void SetWorkingFolderThenLogInAutoRefreshAndLogPane()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      string project = AddProject(alice, "w.txt");
      string folder = Bridge.Folder("refresh");
      Bridge.Write(Path.Combine(folder, project.Substring(1)), "mine.txt", "not added\n");
      // saved is restored in finally, because this test changes settings that other runs load.
      Config saved = Config.Load(), config = Config.Load();
      config.MainForm.AutoRefreshList = true;
      config.MainForm.RefreshTime = 1000;
      config.Save();
      // The folder dialog step needs the main form, and it is captured here to reach
      // openFolderDialog.
      Form main = null;
      string copied = null;

      try
      {
        // Start with no arguments, so no session is open until the login step.
        using (new Dialogs()
          .On("MainForm", f =>
          {
            main = f;
            Menu(f, "miSetWorkingFolder");
          })
          .On("", f =>
          {
            // Sets the path on the FolderBrowserDialog object itself, then posts a click on the
            // dialog's button whose text is OK.
            Field<FolderBrowserDialog>(main, "openFolderDialog").SelectedPath = folder;
            f.BeginInvoke(new MethodInvoker(f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick));
          })
          .On("MainForm", f =>
          {
            // Waits until the folder dialog has gone and only the main form is visible.
            if (Application.OpenForms.Cast<Form>().Any(o => o != f && o.Visible)) return false;
            Menu(f, "miLogin");
            return true;
          })
          .On("LoginDialog", f => LogIn(f, "alice", "secret"))
          .On("MainForm", f =>
          {
            if (!Open(f, project) || !Rows(f).Contains("mine.txt||Unknown file") || !Idle(f)) return false;
            Assert.Contains("w.txt|1|Missing", Rows(f));
            // bob's check-out happens outside the explorer, so only the auto refresh can show it
            // in the next step.
            Bridge.Login(bob).CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/w.txt"), CommandOptions.None, "").MoveNext();
            return true;
          })
          .On("MainForm", f =>
          {
            if (!Rows(f).Contains("w.txt|1|Checked by bob; missing") || !Idle(f)) return false;
            // copied takes the clipboard after menuItem4 and menuItem8. The checks expect it to
            // hold the listing line, and the log to be empty after menuItem10.
            Menu(f, "menuItem4");
            Menu(f, "menuItem8");
            return true;
          })
          .On("MainForm", f =>
          {
            copied = Clipboard.GetText();
            Menu(f, "menuItem10");
            return true;
          })
          .On("MainForm", f =>
          {
            if (Log(f).Length != 0) return false;
            f.Close();
            return true;
          }))
          Start();

        // The folder chosen in the dialog was saved to Config.
        Assert.Equal(folder, Config.Load().LocalFiles.WorkingFolder);
      }
      finally
      {
        saved.Save();
      }

      Assert.Contains("list of \"" + project + "\": Done", copied);
    }

    [Fact]
    public void ViewAndEditSettingsAndAbout()
    {
      User alice = Bridge.User();
      string project = AddProject(alice, "v.txt", "e.txt");
      // Viewing a file with the viewer in use at that point reaches the xdg-open script, which
      // copies the page; the end of the test expects the v1 text.
      string folder = Bridge.Folder("edit"), opened = DiffTests.CatchOpenedPages();
      // The editor script waits a second and then appends "edited" to its argument.
      string editor = Bridge.Write(Bridge.Folder("editor"), "editor.sh", "#!/bin/sh\nsleep 1\necho edited >> \"$1\"\n");
      System.Diagnostics.Process.Start("chmod", "+x " + editor).WaitForExit();
      Config saved = Config.Load();
      string version = null;

      try
      {
        using (new Dialogs()
          .On("MainForm", f =>
          {
            if (!Open(f, project) || Rows(f).Length < 2) return false;
            Select(f, "v.txt");
            Menu(f, "miViewFile");
            Menu(f, "miSettings");
            return true;
          })
          .On("SettingsDialog", f =>
          {
            // Index 1 together with the script path makes edits run the script. Check out before
            // edit and keep checked out also apply to the later check-ins.
            Dialogs.Get<ComboBox>(f, "cmbLocalFilesFileViewer").SelectedIndex = 1;
            Dialogs.Set(f, "tbLocalFilesExternalFileViewer", editor);
            Dialogs.Get<CheckBox>(f, "cbMainFormShowToolbar").Checked = false;
            Dialogs.Get<CheckBox>(f, "cbSourceControlDoCheckOutBeforeEdit").Checked = true;
            Dialogs.Get<CheckBox>(f, "cbSourceControlKeepCheckedOut").Checked = true;
            Dialogs.Click(f, "buttonOK");
          })
          .On("MainForm", f =>
          {
            // Viewing fetched v.txt into the local folder.
            if (!Idle(f) || !File.Exists(Path.Combine(folder, project.Substring(1), "v.txt"))) return false;
            Assert.False(Field<ToolBar>(f, "tbMain").Visible);
            Select(f, "e.txt");
            Menu(f, "miEditFile");
            Menu(f, "miAbout");
            return true;
          })
          .On("AboutDialog", f => { version = Dialogs.Get<System.Windows.Forms.Label>(f, "lblVersion").Text; Dialogs.Click(f, "buttonOK"); })
          .On("MainForm", f =>
          {
            // The edit checked out e.txt, appended the line and checked it in as version 2, and it
            // stays checked out.
            if (!Idle(f) || !Rows(f).Contains("e.txt|2|Checked by alice")) return false;
            File.WriteAllText(Path.Combine(folder, project.Substring(1), "e.txt"), "e.txt v3\n");
            Select(f, "e.txt");
            Menu(f, "miCheckIn");
            return true;
          })
          .On("CommonCommandDialog", f => Dialogs.Click(f, "buttonOK"))
          .On("MainForm", f =>
          {
            // The manual check-in makes version 3, and keep checked out leaves it checked by
            // alice.
            if (!Idle(f) || !Rows(f).Contains("e.txt|3|Checked by alice")) return false;
            f.Close();
            return true;
          }))
          Start(Bridge.Url, "alice", "secret", "", folder);
      }
      finally
      {
        saved.Save();
      }

      Assert.Contains("v.txt v1\n", DiffTests.WaitForPages(opened, 1));
      Stream second = ((ServiceProvider)Bridge.Login(alice).Service).GetVersion(project + "/e.txt", "2", out long ticks);
      // Version 2 holds exactly the text the editor script appended to v1.
      Assert.Equal("e.txt v1\nedited\n", new StreamReader(second).ReadToEnd());
      Assert.StartsWith("Version 1.0.0", version);
    }
}
}
