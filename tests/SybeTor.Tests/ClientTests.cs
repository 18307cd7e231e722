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
    static Entry[] All(IListIterator iterator)
    {
      ArrayList list = new ArrayList();
      while (iterator.MoveNext()) list.Add(iterator.Current);
      return (Entry[])list.ToArray(typeof(Entry));
    }

    static Entry Find(IEnumerable entries, string path)
    {
      return entries.Cast<Entry>().Single(e => e.Path == path);
    }

    /// <summary>A project of a new name with text files, added recursively; returns its path.</summary>
    static string AddProject(CommandProcessor processor, User user, params string[] files)
    {
      string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
      foreach (string file in files) Bridge.Write(Path.Combine(user.WorkingFolder, name), file, file + " v1\n");
      Directory.CreateDirectory(Path.Combine(user.WorkingFolder, name));
      All(processor.Add((Entry)new DirectoryInfo(Path.Combine(user.WorkingFolder, name)), CommandOptions.Recursive, "added", FileType.AUTO_DETECT));
      return "/" + name;
    }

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

      SoapException error = Assert.ThrowsAny<SoapException>(() => Bridge.Login(Bridge.User("alice", "wrong")));
      Assert.Contains("Invalid user name or password", error.Message);
    }

    [Fact]
    public void AddAProjectWithItsFilesDetectingBinaries()
    {
      User user = Bridge.User();
      CommandProcessor processor = Bridge.Login(user);
      string folder = Path.Combine(user.WorkingFolder, "added");
      Bridge.Write(folder, "a.txt", "text\n");
      Bridge.Write(folder, "sub/c.txt", "deeper\n");
      File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[] { 1, 0, 2 });

      Entry[] added = All(processor.Add((Entry)new DirectoryInfo(folder), CommandOptions.Recursive, "first", FileType.AUTO_DETECT));

      Assert.Equal(new[] { "/added", "/added/a.txt", "/added/b.bin", "/added/sub", "/added/sub/c.txt" }, added.Select(e => e.Path).OrderBy(p => p));
      Entry[] listed = All(processor.List(Entry.GetInstance(user.WorkingFolder, "/added"), true, false));
      Assert.False(Find(listed, "/added/a.txt").IsBinary);
      Assert.True(Find(listed, "/added/b.bin").IsBinary);
      Assert.Equal("first", Find(listed, "/added/sub/c.txt").Comment);
      Assert.Equal("1", Find(listed, "/added/a.txt").Version);
    }

    [Fact]
    public void ListShowsVersionsDatesAndStatesAndTheCacheAnswersAgain()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      CommandProcessor processor = Bridge.Login(alice), other = Bridge.Login(bob);
      string project = AddProject(processor, alice, "out.txt", "gone.txt", "shared.txt", "pinned.txt");
      string target = AddProject(processor, alice);
      All(other.CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/out.txt"), CommandOptions.None, ""));
      All(processor.Delete(Entry.GetInstance(alice.WorkingFolder, project + "/gone.txt"), CommandOptions.None, false));
      new Share(Service(processor)).Execute(Entry.GetInstance(alice.WorkingFolder, project + "/shared.txt"), CommandOptions.None, target);
      new Pin(Service(processor)).Execute(Entry.GetInstance(alice.WorkingFolder, project + "/pinned.txt"), CommandOptions.None, "1");

      Entry root = Entry.GetInstance(alice.WorkingFolder, project);
      Entry[] plain = All(processor.List(root, false, false));
      Assert.Equal(project, plain[0].Path);
      Assert.Equal(5, plain.Length);
      Entry checkedOut = Find(plain, project + "/out.txt");
      Assert.Equal(new[] { "bob" }, checkedOut.CheckedBy);
      Assert.Equal("1", checkedOut.Version);
      Assert.InRange(DateTime.FromFileTime(checkedOut.ServerTimestamp), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
      Assert.True(Find(plain, project + "/gone.txt").IsDeleted);
      Assert.True(Find(plain, project + "/shared.txt").IsShared);
      Assert.False(Find(plain, project + "/pinned.txt").IsPinned);
      ArrayList pinned = new SybeTor.SCCClient.List(Service(processor)).Execute(root, CommandOptions.None,
        FilterOptions.FILE | FilterOptions.FOLDER | FilterOptions.PINNED);
      Assert.True(Find(pinned, project + "/pinned.txt").IsPinned);
      Assert.Equal(2, All(processor.List(Entry.GetInstance(alice.WorkingFolder, "/"), true, false)).Count(e => e.Path.StartsWith(project + "/shared.txt") || e.Path == target + "/shared.txt"));

      Entry file = Entry.GetInstance(alice.WorkingFolder, project + "/out.txt");
      Entry first = All(processor.List(file, false, false)).Single();
      Assert.Same(first, All(processor.List(file, false, false)).Single());
    }

    [Fact]
    public void GetTheLatestVersionReadOnlyOrAtTheCurrentTimeKeepingMyCheckedOutFile()
    {
      User alice = Bridge.User(), bob = Bridge.User("bob", "hunter2");
      CommandProcessor processor = Bridge.Login(alice), other = Bridge.Login(bob);
      string project = AddProject(processor, alice, "a.txt", "b.txt");

      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive | CommandOptions.MarkReadOnly));
      string a = Path.Combine(bob.WorkingFolder, project.Substring(1), "a.txt");
      Assert.Equal("a.txt v1\n", File.ReadAllText(a));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) != 0);
      Assert.True(Entry.GetInstance(bob.WorkingFolder, project + "/a.txt").Exists);

      File.SetAttributes(a, FileAttributes.Normal);
      File.Delete(a);
      All(other.Get(Entry.GetInstance(bob.WorkingFolder, project), CommandOptions.Recursive | CommandOptions.SetCurrentTime));
      Assert.InRange(File.GetLastWriteTime(a), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) == 0);

      string b = Path.Combine(bob.WorkingFolder, project.Substring(1), "b.txt");
      All(other.CheckOut(Entry.GetInstance(bob.WorkingFolder, project + "/b.txt"), CommandOptions.None, ""));
      File.WriteAllText(b, "my edit\n");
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
      File.Delete(a);

      Entry checkedOut = All(processor.CheckOut(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None, "edit")).Single();
      Assert.Equal("a.txt v1\n", File.ReadAllText(a));
      Assert.True((File.GetAttributes(a) & FileAttributes.ReadOnly) == 0);
      Assert.True(checkedOut.IsCheckedBy("alice"));

      File.WriteAllText(a, "a.txt v2\n");
      All(processor.CheckIn(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.KeepCheckedOut, "second"));
      Entry listed = (Entry)new SybeTor.SCCClient.List(Service(processor)).Execute(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.None)[0];
      Assert.Equal("2", listed.Version);
      Assert.Equal("second", listed.Comment);
      Assert.True(listed.IsCheckedBy("alice"));

      File.WriteAllText(a, "a.txt v3\n");
      All(processor.CheckIn(Entry.GetInstance(user.WorkingFolder, project + "/a.txt"), CommandOptions.DelLocalCopies, "third"));
      Assert.False(File.Exists(a));

      string b = Path.Combine(user.WorkingFolder, project.Substring(1), "b.txt");
      All(processor.CheckOut(Entry.GetInstance(user.WorkingFolder, project + "/b.txt"), CommandOptions.None, ""));
      File.WriteAllText(b, "scratch\n");
      Entry undone = All(processor.UndoCheckOut(Entry.GetInstance(user.WorkingFolder, project + "/b.txt"), CommandOptions.None)).Single();
      Assert.Equal("b.txt v1\n", File.ReadAllText(b));
      Assert.False(undone.IsCheckedout);
    }
  }
}
