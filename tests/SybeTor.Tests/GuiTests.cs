/*
 * Drives each SccGUI entry point (login, project selection, visual diff, history, properties,
 * explorer launch and settings) the way the IDE bridge would call it. Each test registers handlers
 * by form name on a Dialogs scope, and those handlers fill in and click the controls of a form
 * when it is shown. Afterwards the test checks what the call left behind: the return value, the
 * saved Config, server state read through List, or HTML pages caught by DiffTests. AddProject and
 * AddTwoVersions give each test its own fresh project on the server. Config changes that could
 * leak into other tests are reset in finally blocks or at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SybeTor.SCCClient;
using SybeTor.SCCClient.localhost;
using SybeTor.SCCGUI;
using Xunit;

namespace SybeTor.Tests
{
  /// <summary>
  /// The dialog library's jobs, through SccGUI as the IDE's bridge calls it.
  /// </summary>
  public class GuiTests
  {
    /// <summary>
    /// Builds a uniquely named project under the user's working folder, adds it recursively with
    /// the comment "added" and returns its server path, such as "/g1a2b3c4d".
    /// </summary>
    static string AddProject(CommandProcessor processor, User user, params string[] files)
    {
      // The "N" format gives 32 hex digits without hyphens, and the first eight make a name that
      // differs from run to run, so tests never share a project.
      string name = "g" + Guid.NewGuid().ToString("N").Substring(0, 8);
      Directory.CreateDirectory(Path.Combine(user.WorkingFolder, name));
      // Each file's content is its relative name plus " v1\n", for example "a.txt v1\n" (9 bytes)
      // or "sub/b.txt v1\n" (13 bytes); later asserts rely on these exact texts and sizes.
      foreach (string file in files) Bridge.Write(Path.Combine(user.WorkingFolder, name), file, file + " v1\n");
      IListIterator added = processor.Add((Entry)new DirectoryInfo(Path.Combine(user.WorkingFolder, name)), CommandOptions.Recursive, "added", FileType.AUTO_DETECT);
      // Steps through every entry of the iterator returned by Add before the project path is
      // returned.
      while (added.MoveNext()) { }
      return "/" + name;
    }

    /// <summary>A new project's a.txt at version 2, checked in with the comment "second".</summary>
    static Entry AddTwoVersions(CommandProcessor processor, User user)
    {
      // Version 1 carries AddProject's comment "added" and version 2 carries "second"; the history
      // tests expect both in that order.
      string project = AddProject(processor, user, "a.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/a.txt");
      // Only one file is involved, so the check-out and check-in iterators are each stepped once.
      processor.CheckOut(file, CommandOptions.None, "").MoveNext();
      File.WriteAllText(file.LocalPath, "a.txt v2\n");
      processor.CheckIn(file, CommandOptions.None, "second").MoveNext();
      return file;
    }

    /// <summary>
    /// Polls up to 100 times, 100 ms apart (about ten seconds), and pumps the message queue between
    /// checks so that forms and their events keep running; if the condition still fails, the test
    /// fails.
    /// </summary>
    static void Wait(Func<bool> condition)
    {
      for (int i = 0; i < 100 && !condition(); i++) { Application.DoEvents(); Thread.Sleep(100); }
      Assert.True(condition());
    }

    [Fact]
    public void DoLoginSavesTheDefaultsAndCancelGivesFalse()
    {
      User user = Bridge.User();
      string shown = null;
      using (new Dialogs().On("LoginDialog", f =>
      {
        // Read before anything is typed, so it holds the user name the dialog filled in from the
        // stored defaults.
        shown = Dialogs.Get<TextBox>(f, "tbUserName").Text;
        Dialogs.Set(f, "tbUserName", "bob");
        Dialogs.Set(f, "tbPassword", "hunter2");
        Dialogs.Click(f, "buttonOK");
      }))
        Assert.True(new SccGUI().DoLogin(user));
      Assert.Equal("alice", shown);
      // After OK, the typed password lands on the User object, while the user name and service URL
      // are saved as the new connection defaults.
      Assert.Equal("hunter2", user.Password);
      Assert.Equal("bob", Config.Load().Connection.DefaultUser);
      Assert.Equal(Bridge.Url, Config.Load().Connection.DefaultServiceURL);

      using (new Dialogs().On("LoginDialog", f => Dialogs.Click(f, "buttonCancel")))
        Assert.False(new SccGUI().DoLogin(user));
    }

    [Fact]
    public void DoSelectProjectBrowsesTheTreeAndMakesANewProject()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      // Passed by reference and expected to still be true once a new project has been made and
      // chosen.
      bool flgNew = true;
      string chosen;
      int pause = 0;
      using (new Dialogs()
        .On("SelectProjectDialog", f =>
        {
          TreeView tree = Dialogs.Get<TreeView>(f, "Projects");
          // The top-level projects are the children of the first root node, and their text lacks
          // the leading slash, so "/" is prepended before comparing with the project path.
          TreeNode node = tree.Nodes.Count == 0 ? null : tree.Nodes[0].Nodes.Cast<TreeNode>().FirstOrDefault(n => "/" + n.Text == project);
          // Returning false leaves this step waiting, because the tree may not be filled yet.
          if (node == null) return false;
          tree.SelectedNode = node;
          return true;
        })
        .On("SelectProjectDialog", f =>
        {
          // A user reads the listing of the selected project before naming a new one.
          if (++pause < 10) return false;
          // Reached only on the tenth call, because pause counts 1 to 9 with a false return each
          // time.
          Dialogs.Set(f, "tbProjectName", "made");
          Dialogs.Click(f, "NewProject");
          return true;
        })
        .On("SelectProjectDialog", f =>
        {
          // Clicks OK only once the dialog is idle and the server reports the new subproject as
          // controlled, so the new project has been created before it is chosen.
          if (Dialogs.Busy(f) || !((ServiceProvider)processor.Service).IsControlled(project + "/made")) return false;
          Dialogs.Click(f, "OK");
          return true;
        }))
        chosen = new SccGUI().DoSelectProject(processor.Service, ref flgNew, "", "Choose");
      // The new project is made under the selected one, so the result is the parent path plus
      // "/made".
      Assert.Equal(project + "/made", chosen);
      Assert.True(flgNew);
    }

    [Fact]
    public void VisualDiffOfTwoFiles()
    {
      string opened = DiffTests.CatchOpenedPages(), folder = Bridge.Folder("gui-diff");
      // The two files differ only in their second line, y against z; VisualDiff returns false
      // here, and the changed line shows up in one of the pages caught.
      Assert.False(new SccGUI().VisualDiff(Bridge.Write(folder, "1.txt", "x\ny\n"), Bridge.Write(folder, "2.txt", "x\nz\n")));
      Assert.Contains(DiffTests.WaitForPages(opened, 3), p => p.Contains("title='Changed'>z</span>"));
    }

    [Fact]
    public void DoHistoryListsVersionsAndPinsGetsRollsBackAndReports()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      Entry file = AddTwoVersions(processor, user);
      // The template's foreach block is repeated for each version, with {version} and {comment}
      // filled in, and it is set as the history report template before the dialog opens.
      string into = Bridge.Folder("got"), template = Bridge.Write(Bridge.Folder("template"), "report.html", "<h1>{title}</h1><foreach><p>{version} {comment}</p></foreach>");
      Config config = Config.Load();
      config.SourceControl.HistoryReportTemplate = template;
      config.Save();
      string opened = DiffTests.CatchOpenedPages();
      ServiceProvider service = (ServiceProvider)processor.Service;

      Func<Form, ListView> list = f => Dialogs.Get<ListView>(f, "HistoryList");
      Func<Form, int, bool> select = (f, index) =>
      {
        // Returns false until both versions are listed, then selects only the item at the given
        // index.
        if (list(f).Items.Count < 2) return false;
        foreach (ListViewItem item in list(f).Items) item.Selected = item.Index == index;
        return true;
      };
      bool modified;
      using (new Dialogs()
        .On("HistoryPeriodDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("HistoryDialog", f =>
        {
          if (!select(f, 1)) return false;
          // The list is newest first, so its second column reads "2" then "1".
          Assert.Equal(new[] { "2", "1" }, list(f).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
          Dialogs.Click(f, "buttonPin");
          return true;
        })
        .On("HistoryDialog", f =>
        {
          // Waits until the pin button's label has turned to "Unpin", so the pin has taken effect
          // before Get is clicked.
          if (!service.IsControlled(file.Path) || Dialogs.Get<Button>(f, "buttonPin").Text != "Unpin") return false;
          Dialogs.Click(f, "buttonGet");
          return true;
        })
        .On("GetDialog", f => { Dialogs.Set(f, "tbLocalPath", into); Dialogs.Click(f, "buttonOK"); })
        .On("HistoryDialog", f =>
        {
          // Waits until the Get into the chosen folder has written a.txt before the report is made
          // and the dialog closed.
          if (Dialogs.Busy(f) || !File.Exists(Path.Combine(into, "a.txt"))) return false;
          Dialogs.Click(f, "buttonReport");
          Dialogs.Click(f, "buttonClose");
          return true;
        }))
        modified = new SccGUI().DoHistory(processor.Service, file);

      Assert.True(modified);
      // Item 1 is version 1, so the file fetched into the folder holds the first content.
      Assert.Equal("a.txt v1\n", File.ReadAllText(Path.Combine(into, "a.txt")));
      // Lists the file with only pinned files included; the pin stays on version 1, the version
      // selected.
      Entry listed = (Entry)new SybeTor.SCCClient.List(service).Execute(file, CommandOptions.None, FilterOptions.FILE | FilterOptions.PINNED)[0];
      Assert.True(listed.IsPinned);
      Assert.Equal("1", listed.Version);
      // The report rows follow the list order, newest first: "2 second" then "1 added".
      Assert.Contains(DiffTests.WaitForPages(opened, 1), p => p.Contains("<p>2 second</p><p>1 added</p>"));
    }

    [Fact]
    public void DoHistoryViewsAndDiffsAVersionAndRollsBackToIt()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      Entry file = AddTwoVersions(processor, user);
      string opened = DiffTests.CatchOpenedPages();
      ServiceProvider service = (ServiceProvider)processor.Service;
      // The history diffs a version against the working copy in the configured working folder.
      Config config = Config.Load();
      // Working copies live under the user's working folder, so the diff compares version 1
      // against the local "a.txt v2\n".
      config.LocalFiles.WorkingFolder = user.WorkingFolder;
      config.Save();
      // Read through a session of its own: the dialog's queue lists through the other one meanwhile.
      ServiceProvider own = new ServiceProvider(service);
      Func<Entry> latest = () => (Entry)new SybeTor.SCCClient.List(own).Execute(file, CommandOptions.None)[0];

      using (new Dialogs()
        .On("HistoryPeriodDialog", f => Dialogs.Click(f, "buttonOK"))
        .On("HistoryDialog", f =>
        {
          ListView list = Dialogs.Get<ListView>(f, "HistoryList");
          if (list.Items.Count < 2) return false;
          list.Items[1].Selected = true;
          Dialogs.Click(f, "buttonView");
          Dialogs.Click(f, "buttonDiff");
          // View, Diff and Rollback all act on the selected version 1; Rollback then asks for a
          // comment through the common command dialog.
          Dialogs.Click(f, "buttonRollback");
          return true;
        })
        .On("CommonCommandDialog", f => { Dialogs.Set(f, "tbComments", "back to one"); Dialogs.Click(f, "buttonOK"); })
        .On("HistoryDialog", f =>
        {
          // Rollback checks in version 1's content as a new version 3, so the dialog is closed
          // only once the listing shows it.
          if (Dialogs.Busy(f) || latest().Version != "3") return false;
          Dialogs.Click(f, "buttonClose");
          return true;
        }))
        new SccGUI().DoHistory(processor.Service, file);

      // One of the pages is the viewed version's raw text, and another marks "a.txt v1" as changed
      // against the working copy.
      string[] pages = DiffTests.WaitForPages(opened, 4);
      Assert.Contains("a.txt v1\n", pages);
      Assert.Contains(pages, p => p.Contains("title='Changed'>a.txt v1</span>"));
      Assert.Equal("back to one", latest().Comment);
      // Fetching the latest version brings back version 1's text, which shows that the rollback
      // restored it.
      processor.Get(file, CommandOptions.None).MoveNext();
      Assert.Equal("a.txt v1\n", File.ReadAllText(file.LocalPath));
    }

    [Fact]
    public void DoHistoryDetailsAndAWrongDiffUtilityLeaveTheNextWebCallWorking()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      Entry file = AddTwoVersions(processor, user);
      Config config = Config.Load();
      config.LocalFiles.WorkingFolder = user.WorkingFolder;
      // Points the diff utility at a path that does not exist, with the same three placeholders as
      // a working setting, so the Diff click ends in a message box.
      config.SourceControl.ExternalDiffUtility = Path.Combine(user.WorkingFolder, "none") + " %1 %2 %3";
      config.Save();
      // Finds the open message box form, if any, by its type name.
      Func<Form> box = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");

      // The next call hung in about half of the runs, so each round is made a few times.
      try
      {
        for (int i = 0; i < 3; i++)
        {
          string version = null;
          using (new Dialogs()
            .On("HistoryPeriodDialog", f => Dialogs.Click(f, "buttonOK"))
            .On("HistoryDialog", f =>
            {
              ListView list = Dialogs.Get<ListView>(f, "HistoryList");
              // Each round waits until the list is filled and the dialog is idle before selecting
              // version 1 and opening its details.
              if (list.Items.Count < 2 || Dialogs.Busy(f)) return false;
              list.Items[1].Selected = true;
              Dialogs.Click(f, "buttonDetails");
              return true;
            })
            .On("FilePropertiesDialog", f => { version = Dialogs.Get<System.Windows.Forms.Label>(f, "lblVersion").Text; Dialogs.Click(f, "buttonOK"); })
            .On("HistoryDialog", f => Dialogs.Click(f, "buttonDiff"))
            .On("HistoryDialog", f =>
            {
              if (box() == null) return false;
              // Posts Close to the box's own message queue instead of calling it directly from
              // inside this handler.
              box().BeginInvoke(new MethodInvoker(box().Close));
              return true;
            })
            .On("HistoryDialog", f =>
            {
              // Closes the history dialog only once the message box is gone.
              if (box() != null) return false;
              Dialogs.Click(f, "buttonClose");
              return true;
            }))
            new SccGUI().DoHistory(processor.Service, file);

          Assert.StartsWith("Version: 1 ", version);
          // After the failed diff, a plain List call through the same service still returns the
          // latest comment, and each of the three rounds checks this again.
          Assert.Equal("second", ((Entry)new SybeTor.SCCClient.List((ServiceProvider)processor.Service).Execute(file, CommandOptions.None)[0]).Comment);
        }
      }
      finally
      {
        // Restores an empty diff utility even when a round fails, so later tests diff without the
        // broken utility.
        config.SourceControl.ExternalDiffUtility = "";
        config.Save();
      }
    }

    [Fact]
    public void DoHistoryDiffsThroughTheExternalUtilityOnce()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "x.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/x.txt");
      string opened = DiffTests.CatchOpenedPages(), runs = Path.Combine(Bridge.Folder("runs"), "runs.log");
      // The script appends "run" to a log on each start, then writes the contents of its first two
      // arguments into the file named by the third, as an HTML paragraph.
      string utility = Bridge.Write(Bridge.Folder("utility"), "diff.sh", "#!/bin/sh\necho run >> " + runs + "\necho \"<p>$(cat \"$1\") / $(cat \"$2\")</p>\" > \"$3\"\n");
      System.Diagnostics.Process.Start("chmod", "+x " + utility).WaitForExit();
      Config config = Config.Load();
      config.LocalFiles.WorkingFolder = user.WorkingFolder;
      config.SourceControl.ExternalDiffUtility = utility + " %1 %2 %3";
      config.Save();
      // The working copy now differs from the server's version 1, so the diff has two different
      // texts to compare.
      File.WriteAllText(file.LocalPath, "x.txt mine\n");

      try
      {
        using (new Dialogs()
          .On("HistoryPeriodDialog", f => Dialogs.Click(f, "buttonOK"))
          .On("HistoryDialog", f =>
          {
            ListView list = Dialogs.Get<ListView>(f, "HistoryList");
            if (list.Items.Count < 1 || Dialogs.Busy(f)) return false;
            list.Items[0].Selected = true;
            Dialogs.Click(f, "buttonDiff");
            return true;
          })
          .On("HistoryDialog", f =>
          {
            // Waits until at least one page has been opened from the utility's output.
            if (Directory.GetFiles(opened).Length == 0) return false;
            Dialogs.Click(f, "buttonClose");
            return true;
          }))
          new SccGUI().DoHistory(processor.Service, file);
      }
      finally
      {
        config.SourceControl.ExternalDiffUtility = "";
        config.Save();
      }

      // The working copy comes first and the server's version 1 second, and the single "run" line
      // shows the utility was started exactly once.
      Assert.Equal(new[] { "<p>x.txt mine / x.txt v1</p>\n" }, DiffTests.WaitForPages(opened, 1));
      Assert.Equal(new[] { "run" }, File.ReadAllLines(runs));
    }

    [Fact]
    public void DoPropertiesOfAFileAndOfAProjectSavingTheCloak()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt", "sub/b.txt");
      // Drops the leading slash of the project path to get the project's local folder.
      string binary = Path.Combine(user.WorkingFolder, project.Substring(1), "c.bin");
      File.WriteAllBytes(binary, new byte[] { 1, 0, 2, 3 });
      processor.Add((Entry)new FileInfo(binary), CommandOptions.None, "binary", FileType.AUTO_DETECT).MoveNext();
      IListIterator listed = processor.List(Entry.GetInstance(user.WorkingFolder, project), true, false);
      Entry folder = null, file = null;
      while (listed.MoveNext())
      {
        if (listed.Current.Path == project) folder = (Entry)listed.Current;
        if (listed.Current.Path == project + "/a.txt") file = (Entry)listed.Current;
      }
      // Names a path that is not on the server and marks it as a folder, so its properties go
      // through the project dialog and end in a failure message.
      Entry missing = Entry.GetInstance(user.WorkingFolder, project + "/missing", false);
      missing.IsFile = false;
      string version = null, content = null, failed = null;
      using (new Dialogs()
        .On("FilePropertiesDialog", f => { version = Dialogs.Get<System.Windows.Forms.Label>(f, "lblVersion").Text; Dialogs.Click(f, "buttonOK"); })
        .On("ProjectPropertiesDialog", f =>
        {
          content = Dialogs.Get<System.Windows.Forms.Label>(f, "lblFoldersInfo").Text + "; " + Dialogs.Get<System.Windows.Forms.Label>(f, "lblFilesInfo").Text;
          // Waits while the dialog is still collecting; the root then holds one subproject and two
          // files, a.txt (9 bytes) and c.bin (4 bytes), 13 bytes in all.
          if (content.Contains("Collecting")) return false;
          // The cloak box is checked before button1 is clicked; the last assert reads back that
          // the project is cloaked.
          Dialogs.Get<CheckBox>(f, "cbCloakedProject").Checked = true;
          Dialogs.Click(f, "button1");
          return true;
        })
        .On("ProjectPropertiesDialog", f =>
        {
          failed = Dialogs.Get<System.Windows.Forms.Label>(f, "lblFilesInfo").Text;
          if (failed.Contains("Collecting")) return false;
          Dialogs.Click(f, "button2");
          return true;
        }))
      {
        new SccGUI().DoProperties(processor.Service, file);
        new SccGUI().DoProperties(processor.Service, folder);
        new SccGUI().DoProperties(processor.Service, missing);
      }
      Assert.StartsWith("Version: 1  Date: ", version);
      Assert.Equal("1 subprojects; 13 bytes in 2 files", content);
      Assert.Contains("is not an existing file or project", failed);
      Assert.True(Entry.GetInstance(user.WorkingFolder, project).IsCloaked);
    }

    [Fact]
    public void RunExplorerStartsTheRegisteredProgramWithTheConnection()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      // With the registry key removed, no program is registered, and RunExplorer returns false.
      Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Sybetor\\SCCBridge", false);
      Assert.False(new SccGUI().RunExplorer(processor.Service));

      string folder = Bridge.Folder("explorer"), script = Path.Combine(folder, "explorer.sh"), log = Path.Combine(folder, "args");
      // The script prints each argument followed by "|", then the SYBETOR_PASSWORD environment
      // variable, into the log.
      File.WriteAllText(script, "#!/bin/sh\nprintf '%s|' \"$@\" \"$SYBETOR_PASSWORD\" > " + log + "\n");
      System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
      Registry.LocalMachine.CreateSubKey("SOFTWARE\\Sybetor\\SCCBridge").SetValue("SCCExplorer", script);
      try
      {
        Assert.True(new SccGUI().RunExplorer(processor.Service));
        Wait(() => File.Exists(log) && File.ReadAllText(log).Length > 0);
        // The expected arguments are the URL, the user name, two empty values and the working
        // folder, and the password arrives through the environment variable, not the command line.
        Assert.Equal(Bridge.Url + "|alice|||" + user.WorkingFolder + "|secret|", File.ReadAllText(log));
      }
      finally
      {
        // Removes the key even when an assert fails, so later runs start without a registered
        // program.
        Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Sybetor\\SCCBridge", false);
      }
    }

    [Fact]
    public void SettingsAreSavedForTheNextLoad()
    {
      using (new Dialogs().On("SettingsDialog", f =>
      {
        Dialogs.Get<CheckBox>(f, "cbSourceControlKeepCheckedOut").Checked = true;
        // Sets a keep-checked-out flag, a fetch count and a diff utility string, then clicks OK; a
        // fresh Config.Load afterwards must return all three.
        Dialogs.Get<NumericUpDown>(f, "numMainFormFetchBy").Value = 7;
        Dialogs.Set(f, "tbSourceControlExternalDiffUtility", "/usr/bin/diff %1 %2 %3");
        Dialogs.Click(f, "buttonOK");
      }))
        new SccGUI().Settings();
      Config config = Config.Load();
      Assert.True(config.SourceControl.KeepCheckedOut);
      Assert.Equal(7, config.MainForm.FetchBy);
      Assert.Equal("/usr/bin/diff %1 %2 %3", config.SourceControl.ExternalDiffUtility);
      // Puts back the defaults that other tests assume: no keep-checked-out and an empty diff
      // utility.
      config.SourceControl.KeepCheckedOut = false;
      config.SourceControl.ExternalDiffUtility = "";
      config.Save();
    }
  }
}
