using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using SybeTor.SCCClient;
using SybeTor.SCCClient.localhost;
using Xunit;

namespace SybeTor.Tests
{
  /// <summary>
  /// The command library's jobs, through CommandProcessor and the commands, against the stand-in.
  /// </summary>
  public class ClientTests
  {
    /// <summary>
    /// Drains the iterator to its end and returns what it yielded as an Entry array;
    /// ToArray(typeof(Entry)) throws InvalidCastException if any item is not an Entry.
    /// </summary>
    static Entry[] All(IListIterator iterator)
    {
      ArrayList list = new ArrayList();
      while (iterator.MoveNext()) list.Add(iterator.Current);
      return (Entry[])list.ToArray(typeof(Entry));
    }

    /// <summary>
    /// Single fails the test both when no entry has the path and when two do, so a duplicated
    /// listing is caught as well as a missing one.
    /// </summary>
    static Entry Find(IEnumerable entries, string path)
    {
      return entries.Cast<Entry>().Single(e => e.Path == path);
    }

    /// <summary>A project of a new name with text files, added recursively; returns its path.</summary>
    static string AddProject(CommandProcessor processor, User user, params string[] files)
    {
      // The name is "p" plus eight hex digits, e.g. "p1a2b3c4d", so the returned project path is
      // "/p1a2b3c4d".
      string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
      // Each file gets its own name plus " v1\n" as content, e.g. "a.txt v1\n"; later tests
      // compare local files against exactly this text.
      foreach (string file in files) Bridge.Write(Path.Combine(user.WorkingFolder, name), file, file + " v1\n");
      // Needed when no files are passed, as for the empty target projects, because Write only
      // creates folders that hold a file.
      Directory.CreateDirectory(Path.Combine(user.WorkingFolder, name));
      // The comment "added" is the one the history test expects on version 1 of every file added
      // here.
      All(processor.Add((Entry)new DirectoryInfo(Path.Combine(user.WorkingFolder, name)), CommandOptions.Recursive, "added", FileType.AUTO_DETECT));
      // The path is rooted at the repository's "/", so callers strip the slash with Substring(1)
      // to build the local path under the working folder.
      return "/" + name;
    }

    /// <summary>
    /// The command classes (Get, Share, Pin, History and the others) take a ServiceProvider, so the
    /// processor's Service is cast to that type.
    /// </summary>
    static ServiceProvider Service(CommandProcessor processor)
    {
      return (ServiceProvider)processor.Service;
    }

    [Fact]
    public void LoginAndLogoutAndAWrongPasswordIsRefused()
    {
      CommandProcessor processor = Bridge.Login(Bridge.User());
      Assert.True(processor.Service.IsConnected);
      processor.Logout();
      Assert.False(processor.Service.IsConnected);

      // A refused login surfaces as a SoapException whose message carries the server's text, not
      // as a false return.
      SoapException error = Assert.ThrowsAny<SoapException>(() => Bridge.Login(Bridge.User("alice", "wrong")));
      Assert.Contains("Invalid user name or password", error.Message);
    }

    [Fact]
    public void StoppingTheQueueInTheMidstOfAWebCallIsNoError()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      CommandQueue queue = new CommandQueue();
      bool started = false;
      Exception error = null;
      queue.OnStart += delegate { started = true; };
      queue.OnError += (sender, e) => error = e.Error;

      // The stand-in is held still, so the command waits in its first call when the queue stops.
      System.Diagnostics.Process.Start("kill", "-STOP " + Bridge.Server.Id).WaitForExit();
      try
      {
        queue.Add(new QCommand(new Get(Service(processor)), Entry.GetInstance(user.WorkingFolder, project + "/a.txt")));
        // Waits at most 100 × 50 ms = 5 s for OnStart, then 500 ms more so that Stop comes while
        // the Get is still blocked on the stopped server.
        for (int i = 0; i < 100 && !started; i++) Thread.Sleep(50);
        Thread.Sleep(500);
        queue.Stop();
      }
      finally
      {
        System.Diagnostics.Process.Start("kill", "-CONT " + Bridge.Server.Id).WaitForExit();
      }

      // started proves the command did begin, so a null error means that stopping mid-call was not
      // reported, rather than that nothing ran.
      Assert.True(started);
      Assert.Null(error);
    }

    [Fact]
    public void AddAProjectWithItsFilesDetectingBinaries()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string folder = Path.Combine(user.WorkingFolder, "added");
      Bridge.Write(folder, "a.txt", "text\n");
      Bridge.Write(folder, "sub/c.txt", "deeper\n");
      // The bytes include a zero, unlike the text files, and the test expects AUTO_DETECT to mark
      // this file binary and the others not.
      File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[] { 1, 0, 2 });

      // Adding a folder recursively yields an entry for the folder itself, each subfolder and each
      // file, five in all here.
      Entry[] added = All(processor.Add((Entry)new DirectoryInfo(folder), CommandOptions.Recursive, "first", FileType.AUTO_DETECT));

      Assert.Equal(new[] { "/added", "/added/a.txt", "/added/b.bin", "/added/sub", "/added/sub/c.txt" }, added.Select(e => e.Path).OrderBy(p => p));
      // As these tests use List, the first flag lists the subtree and the second asks for history
      // instead of the current state.
      Entry[] listed = All(processor.List(Entry.GetInstance(user.WorkingFolder, "/added"), true, false));
      Assert.False(Find(listed, "/added/a.txt").IsBinary);
      Assert.True(Find(listed, "/added/b.bin").IsBinary);
      Assert.Equal("first", Find(listed, "/added/sub/c.txt").Comment);
      // Versions come back as strings, and the first version of an added file is "1".
      Assert.Equal("1", Find(listed, "/added/a.txt").Version);
    }

    [Fact]
    public void ListShowsVersionsDatesAndStatesAndTheCacheAnswersAgain()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      CommandProcessor processor = Bridge.Login(alice), other = Bridge.Login(bob);
      string project = AddProject(processor, alice, "out.txt", "gone.txt", "shared.txt", "pinned.txt");
      // An empty project serves only as the target of the share below.
      string target = AddProject(processor, alice);
      // Bob checks out the file from his own working folder, so alice's listing must show another
      // user in CheckedBy.
      All(other.CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/out.txt"), CommandOptions.None, ""));
      All(processor.Delete(Entry.GetInstance(alice.WorkingFolder, project + "/gone.txt"), CommandOptions.None, false));
      new Share(Service(processor)).Execute(Entry.GetInstance(alice.WorkingFolder, project + "/shared.txt"), CommandOptions.None, target);
      new Pin(Service(processor)).Execute(Entry.GetInstance(alice.WorkingFolder, project + "/pinned.txt"), CommandOptions.None, "1");

      Entry root = Entry.GetInstance(alice.WorkingFolder, project);
      // A non-recursive list of a project gives the project first, then its four files; the
      // deleted gone.txt is still listed, only flagged.
      Entry[] plain = All(processor.List(root, false, false));
      Assert.Equal(project, plain[0].Path);
      Assert.Equal(5, plain.Length);
      Entry checkedOut = Find(plain, project + "/out.txt");
      Assert.Equal(new[] { "bob" }, checkedOut.CheckedBy);
      Assert.Equal("1", checkedOut.Version);
      // ServerTimestamp is a Windows file time; it is converted to local time and must lie within
      // a minute of now.
      Assert.InRange(DateTime.FromFileTime(checkedOut.ServerTimestamp), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
      Assert.True(Find(plain, project + "/gone.txt").IsDeleted);
      Assert.True(Find(plain, project + "/shared.txt").IsShared);
      // A plain list leaves IsPinned false even for the pinned file; only the List command with
      // the PINNED filter below reports the pin.
      Assert.False(Find(plain, project + "/pinned.txt").IsPinned);
      ArrayList pinned = new SybeTor.SCCClient.List(Service(processor)).Execute(root, CommandOptions.None,
        FilterOptions.FILE | FilterOptions.FOLDER | FilterOptions.PINNED);
      Assert.True(Find(pinned, project + "/pinned.txt").IsPinned);
      // Listing from the repository root must show the shared file in both projects, two entries
      // in all.
      Assert.Equal(2, All(processor.List(Entry.GetInstance(alice.WorkingFolder, "/"), true, false)).Count(e => e.Path.StartsWith(project + "/shared.txt") || e.Path == target + "/shared.txt"));

      Entry file = Entry.GetInstance(alice.WorkingFolder, project + "/out.txt");
      Entry first = All(processor.List(file, false, false)).Single();
      // Assert.Same checks identity, not equality: a second list of the same file must hand back
      // the very same Entry object.
      Assert.Same(first, All(processor.List(file, false, false)).Single());
    }

    [Fact]
    public void GetTheLatestVersionReadOnlyOrAtTheCurrentTimeKeepingMyCheckedOutFile()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      CommandProcessor processor = Bridge.Login(alice), other = Bridge.Login(bob);
      string project = AddProject(processor, alice, "a.txt", "b.txt");

      // MarkReadOnly makes Get set the read-only attribute on the files it writes.
      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive | CommandOptions.MarkReadOnly));
      string a = Path.Combine(bob.WorkingFolder, project.Substring(1), "a.txt");
      Assert.Equal("a.txt v1\n", File.ReadAllText(a));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) != 0);
      Assert.True(Entry.GetInstance(bob.WorkingFolder, project + "/a.txt").Exists);

      // The attribute is cleared first because on Windows File.Delete throws on a read-only file.
      File.SetAttributes(a, FileAttributes.Normal);
      File.Delete(a);
      // With SetCurrentTime the file's write time is the moment of the Get, and without
      // MarkReadOnly it stays writable.
      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive | CommandOptions.SetCurrentTime));
      Assert.InRange(File.GetLastWriteTime(a), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) == 0);

      string b = Path.Combine(bob.WorkingFolder, project.Substring(1), "b.txt");
      All(other.CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/b.txt"), CommandOptions.None, ""));
      File.WriteAllText(b, "my edit\n");
      // A plain Get leaves the file bob has checked out and edited as it is; only
      // OverwriteCheckedOutFiles below replaces it with the server's copy.
      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive));
      Assert.Equal("my edit\n", File.ReadAllText(b));
      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive | CommandOptions.OverwriteCheckedOutFiles));
      Assert.Equal("b.txt v1\n", File.ReadAllText(b));
    }

    [Fact]
    public void CheckOutCheckInAndUndoCheckOut()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt", "b.txt");
      string a = Path.Combine(user.WorkingFolder, project.Substring(1), "a.txt");
      // The local copy is removed first, so the check that follows shows that CheckOut fetches the
      // file itself.
      File.Delete(a);

      Entry checkedOut = All(processor.CheckOut(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None, "edit")).Single();
      Assert.Equal("a.txt v1\n", File.ReadAllText(a));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) == 0);
      Assert.True(checkedOut.IsCheckedBy("alice"));

      File.WriteAllText(a, "a.txt v2\n");
      // KeepCheckedOut makes a new version, "2" here, while alice still holds the checkout.
      Assert.True(All(processor.CheckIn(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.KeepCheckedOut, "second")).Single().IsCheckedBy("alice"));
      Entry listed = (Entry)new SybeTor.SCCClient.List(Service(processor)).Execute(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None)[0];
      Assert.Equal("2", listed.Version);
      Assert.Equal("second", listed.Comment);
      Assert.True(listed.IsCheckedBy("alice"));

      File.WriteAllText(a, "a.txt v3\n");
      // DelLocalCopies removes the working copy once the check-in is done.
      All(processor.CheckIn(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.DelLocalCopies, "third"));
      Assert.False(File.Exists(a));

      string b = Path.Combine(user.WorkingFolder, project.Substring(1), "b.txt");
      All(processor.CheckOut(Entry.GetInstance(user.WorkingFolder, project + "/b.txt"), CommandOptions.None, ""));
      File.WriteAllText(b, "scratch\n");
      // Undoing the checkout throws away the local edit and restores the server's v1 text.
      Entry undone = All(processor.UndoCheckOut(Entry.GetInstance(user.WorkingFolder, project + "/b.txt"), CommandOptions.None)).Single();
      Assert.Equal("b.txt v1\n", File.ReadAllText(b));
      Assert.False(undone.IsCheckedout);
    }
  
    [Fact]
    public void DeleteRecoverAndDestroy()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      string a = Path.Combine(user.WorkingFolder, project.Substring(1), "a.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/a.txt");

      // After a delete the file counts as not controlled, and with DelLocalCopies its local copy
      // is gone too.
      All(processor.Delete(file, CommandOptions.DelLocalCopies, false));
      Assert.False(File.Exists(a));
      Assert.False(processor.IsControlled(file));

      // Recover clears the deleted flag and also writes the local copy back.
      ArrayList recovered = new Recover(Service(processor)).Execute(file, CommandOptions.None);
      Assert.False(((Entry)recovered[0]).IsDeleted);
      Assert.Equal("a.txt v1\n", File.ReadAllText(a));
      Assert.True(processor.IsControlled(file));

      All(processor.Delete(file, CommandOptions.None, false));
      // The third argument true destroys the already deleted file, after which even a recursive
      // list shows only the project; a plain delete leaves the entry listed.
      All(processor.Delete(file, CommandOptions.None, true));
      Entry[] left = All(processor.List(Entry.GetInstance(user.WorkingFolder, project), true, false));
      Assert.Equal(new[] { project }, left.Select(e => e.Path));
    }

    [Fact]
    public void HistoryOfAFileAndOfAProjectWholeAndBetweenTwoDates()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/a.txt");
      All(processor.CheckOut(file, CommandOptions.None, ""));
      File.WriteAllText(file.LocalPath, "a.txt v2\n");
      All(processor.CheckIn(file, CommandOptions.None, "second"));

      // History of one file comes newest first: version "2" with "second", then "1" with "added".
      Entry[] history = All(processor.List(file, false, true));
      Assert.Equal(new[] { "2", "1" }, history.Select(e => e.Version));
      Assert.Equal(new[] { "second", "added" }, history.Select(e => e.Comment));
      Assert.All(history, e => Assert.Equal("alice", e.Username));

      Entry[] projectHistory = All(processor.List(Entry.GetInstance(user.WorkingFolder, project), true, true));
      // Project history holds entries of its own for the folder, with Action texts such as "Added
      // a.txt".
      Assert.Contains(projectHistory, e => !e.IsFile && e.Action == "Added a.txt");
      Assert.Equal(2, projectHistory.Count(e => e.Path == project + "/a.txt"));

      long second = history[0].ServerTimestamp;
      // -1 leaves an end of the range open. Starting at version 2's own timestamp keeps version 2,
      // so the lower bound includes its value; ending one tick before it keeps only version 1.
      ArrayList between = new History(Service(processor)).Execute(file, CommandOptions.None, second, -1L);
      Assert.Equal(new[] { "2" }, between.Cast<Entry>().Select(e => e.Version));
      between = new History(Service(processor)).Execute(file, CommandOptions.None, -1L, second - 1);
      Assert.Equal(new[] { "1" }, between.Cast<Entry>().Select(e => e.Version));
    }

    [Fact]
    public void LabelAndGetTheLabeledOrANumberedVersion()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/a.txt");
      // The label is set on the project before version 2 exists, so it stands for v1.
      new SybeTor.SCCClient.Label(Service(processor)).Execute(Entry.GetInstance(user.WorkingFolder, project), CommandOptions.None, "release");
      All(processor.CheckOut(file, CommandOptions.None, ""));
      File.WriteAllText(file.LocalPath, "a.txt v2\n");
      All(processor.CheckIn(file, CommandOptions.None, "second"));

      // Getting by label rewrites the local file with v1, even though v2 is the latest.
      new GetLabel(Service(processor)).Execute(Entry.GetInstance(user.WorkingFolder, project), CommandOptions.Recursive, "release");
      Assert.Equal("a.txt v1\n", File.ReadAllText(file.LocalPath));
      new GetVersion(Service(processor)).Execute(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None, "2");
      Assert.Equal("a.txt v2\n", File.ReadAllText(file.LocalPath));
      // An unknown label yields an empty list rather than an error.
      Assert.Empty(new GetLabel(Service(processor)).Execute(file, CommandOptions.None, "nothing"));
    }

    [Fact]
    public void MoveShareAndBranch()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "moved.txt", "shared.txt");
      string other = AddProject(processor, user);
      ServiceProvider service = Service(processor);

      // Move takes the file out of its first project, so the source path no longer counts as
      // controlled, while Share leaves it in both places.
      new Move(service).Execute(Entry.GetInstance(user.WorkingFolder, project + "/moved.txt"), CommandOptions.None, other);
      new Share(service).Execute(Entry.GetInstance(user.WorkingFolder, project + "/shared.txt"), CommandOptions.None, other);
      Entry[] listed = All(processor.List(Entry.GetInstance(user.WorkingFolder, other), true, false));
      Assert.Equal(new[] { other, other + "/moved.txt", other + "/shared.txt" }, listed.Select(e => e.Path).OrderBy(p => p));
      Assert.True(Find(listed, other + "/shared.txt").IsShared);
      Assert.False(service.IsControlled(project + "/moved.txt"));

      // Branching the shared file gives it a history of its own whose newest entry carries the
      // branch comment, and the copy left in the first project is no longer shared.
      new Branch(service).Execute(Entry.GetInstance(user.WorkingFolder, other + "/shared.txt"), CommandOptions.None, "own line");
      Entry branched = All(processor.List(Entry.GetInstance(user.WorkingFolder, other + "/shared.txt"), false, true))[0];
      Assert.Equal("own line", branched.Comment);
      Assert.False(((Entry)new SybeTor.SCCClient.List(service).Execute(Entry.GetInstance(user.WorkingFolder, project + "/shared.txt"), CommandOptions.None)[0]).IsShared);
    }

    [Fact]
    public void PinAVersionThenUnpin()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt");
      Entry file = Entry.GetInstance(user.WorkingFolder, project + "/a.txt");
      All(processor.CheckOut(file, CommandOptions.None, ""));
      File.WriteAllText(file.LocalPath, "a.txt v2\n");
      All(processor.CheckIn(file, CommandOptions.None, "second"));
      ServiceProvider service = Service(processor);

      // Pinning at "1" also rewrites the local file with v1's text.
      Entry pinned = (Entry)new Pin(service).Execute(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None, "1")[0];
      Assert.True(pinned.IsPinned);
      Assert.Equal("a.txt v1\n", File.ReadAllText(file.LocalPath));
      // A pinned file cannot be checked out; the server's refusal arrives as a SoapException
      // naming the pin.
      SoapException refused = Assert.ThrowsAny<SoapException>(() => All(processor.CheckOut(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None, "")));
      Assert.Contains("pinned", refused.Message);

      Entry unpinned = (Entry)new Unpin(service).Execute(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None)[0];
      Assert.False(unpinned.IsPinned);
      // After Unpin, a Get brings back the latest text, v2.
      All(processor.Get(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None));
      Assert.Equal("a.txt v2\n", File.ReadAllText(file.LocalPath));
    }

    [Fact]
    public void DescriptorsOfUnmappedEmptyAndRootFoldersAndNetworkPaths()
    {
      User user = Bridge.User();
      string sub = Path.Combine(user.WorkingFolder, "p", "q");
      // The descriptor file written here is empty, yet its folder maps to "/p/q", matching where
      // the folder lies under the working folder.
      Bridge.Write(sub, Descriptor.FILE_NAME, "");

      Assert.Equal("/p/q", Descriptor.GetInstance(sub).RepositoryPath);
      // A folder outside any working folder maps to the empty repository path.
      Assert.Equal("", Descriptor.GetInstance(Bridge.Folder("unmapped")).RepositoryPath);
      Assert.Equal("/", Entry.GetInstance("/", "/").LocalPath);
      // NormalizePath turns a UNC path's backslashes into forward slashes.
      Assert.Equal("//server/share/wf", Entry.NormalizePath(@"\\server\share\wf"));
    }

    [Fact]
    public void IsControlledAndIsDifferent()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string project = AddProject(processor, user, "a.txt", "b.txt");
      string a = Path.Combine(user.WorkingFolder, project.Substring(1), "a.txt");
      Bridge.Write(Path.GetDirectoryName(a), "local.txt", "not added\n");

      Assert.True(processor.IsControlled(Entry.GetInstance(user.WorkingFolder, project + "/a.txt")));
      Assert.False(processor.IsControlled(Entry.GetInstance(user.WorkingFolder, project + "/local.txt")));

      // IsDifferent compares against the server: a new write time alone does not count as a
      // difference, but changed contents do.
      Assert.False(processor.IsDifferent(project + "/a.txt", a));
      File.SetLastWriteTime(a, DateTime.Now);
      Assert.False(processor.IsDifferent(project + "/a.txt", a));
      File.WriteAllText(a, "edited\n");
      Assert.True(processor.IsDifferent(project + "/a.txt", a));
      // Comparing a file that exists neither locally nor on the server throws
      // FileNotFoundException.
      Assert.Throws<FileNotFoundException>(() => processor.IsDifferent(project + "/c.txt", Path.Combine(Path.GetDirectoryName(a), "c.txt")));
    }

    [Fact]
    public void SignInThroughNetworkLoginWhenTheServiceAsksForIt()
    {
      string url = Bridge.Start("--user alice:secret --basic web:door");
      string typed = null;
      // A Windows Forms timer ticks only while a message loop runs on this thread, such as one a
      // modal dialog runs, so the handler can fill in the form while Login waits on it.
      System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
      timer.Tick += delegate
      {
        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "NetworkLogin");
        if (dialog == null) return;
        dialog.Controls["textBoxUserName"].Text = typed;
        dialog.Controls["textBoxPassword"].Text = "door";
        // Setting DialogResult closes the form; with no user name typed it cancels, which the
        // first login must report as a WebException.
        dialog.DialogResult = typed == null ? DialogResult.Cancel : DialogResult.OK;
      };
      timer.Start();

      Assert.Throws<WebException>(() => Bridge.Login(Bridge.User("alice", "secret", url)));
      typed = "web";
      CommandProcessor processor = Bridge.Login(Bridge.User("alice", "secret", url));
      timer.Stop();
      Assert.True(processor.Service.IsConnected);
      // Once signed in through the network login, the root of the client's working folder counts
      // as controlled.
      Assert.True(processor.IsControlled(Entry.GetInstance(processor.Service.Client.WorkingFolder, "/")));
    }
}
}
