// Stand-in for the SCC web service that the client reaches over SOAP (the real service can't be had).
// It keeps one repository in memory: projects, files with numbered versions and history, check-out
// state per user, labels, share/branch, pin, delete/recover/destroy and move.
// Start: dotnet run --project stubs/SCCBridge -- --urls http://127.0.0.1:PORT --user NAME:PASSWORD
//        [--user ...] [--basic NAME:PASSWORD]
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using SoapCore;

var accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
string basic = null;
for (int i = 0; i + 1 < args.Length; i++)
{
  if (args[i] == "--user") { var pair = args[++i].Split(':', 2); accounts[pair[0]] = pair.Length > 1 ? pair[1] : ""; }
  else if (args[i] == "--basic") basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[++i]));
}

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSoapCore();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton(new Repository(accounts));
builder.Services.AddSingleton<IRepositoryService, RepositoryService>();
var app = builder.Build();

// With --basic every request needs those Basic credentials, as behind a web server's sign-in.
app.Use(async (context, next) =>
{
  if (basic != null && context.Request.Headers.Authorization.ToString() != basic)
  {
    context.Response.StatusCode = 401;
    context.Response.Headers.WWWAuthenticate = "Basic realm=\"SCCBridge\"";
    return;
  }
  await next();
});
((IApplicationBuilder)app).UseSoapEndpoint<IRepositoryService>("/Repository.asmx",
  new SoapEncoderOptions { MessageVersion = System.ServiceModel.Channels.MessageVersion.Soap11 },
  SoapSerializer.XmlSerializer);
app.Run();

[Flags]
[XmlType(Namespace = RepositoryService.Ns)]
public enum FilterOptions { DELETED = 0x1, CHECKED = 0x2, SHARED = 0x4, BINARY = 0x8, PINNED = 0x10, FILE = 0x20, FOLDER = 0x40 }

[XmlType(Namespace = RepositoryService.Ns)]
public enum FileType { AUTO_DETECT = 0, TEXT = 1, BINARY = 2 }

/// <summary>One listed or historical item, as the client's proxy reads it.</summary>
[XmlType(Namespace = RepositoryService.Ns)]
public class RepositoryItem
{
  public string Path;
  public bool IsFile;
  public string Version;
  public string Label;
  public string Comment;
  public string Action;
  public string CheckedBy;
  public bool IsShared;
  public bool IsPinned;
  public bool IsBinary;
  public bool IsDeleted;
  public long Timestamp;
  public string User;
}

[ServiceContract(Namespace = RepositoryService.Ns)]
public interface IRepositoryService
{
  [OperationContract(Action = RepositoryService.Ns + "/Login")] void Login(string name, string password, string database);
  [OperationContract(Action = RepositoryService.Ns + "/Logout")] void Logout();
  [OperationContract(Action = RepositoryService.Ns + "/OpenList")] int OpenList(string path, string version, bool recursive, FilterOptions filter);
  [OperationContract(Action = RepositoryService.Ns + "/OpenHistory")] int OpenHistory(string path, bool recursive, long from, long to);
  [OperationContract(Action = RepositoryService.Ns + "/Fetch")] RepositoryItem[] Fetch(int count);
  [OperationContract(Action = RepositoryService.Ns + "/IsControlled")] bool IsControlled(string path);
  [OperationContract(Action = RepositoryService.Ns + "/CreateProject")] void CreateProject(string path, string comment);
  [OperationContract(Action = RepositoryService.Ns + "/Add")] long Add(string path, byte[] content, string comment, FileType type);
  [OperationContract(Action = RepositoryService.Ns + "/Get")] byte[] Get(string path, string version, out long timestamp);
  [OperationContract(Action = RepositoryService.Ns + "/CheckOut")] byte[] CheckOut(string path, string comment, out long timestamp);
  [OperationContract(Action = RepositoryService.Ns + "/CheckIn")] long CheckIn(string path, byte[] content, string comment);
  [OperationContract(Action = RepositoryService.Ns + "/UndoCheckOut")] byte[] UndoCheckOut(string path, out long timestamp);
  [OperationContract(Action = RepositoryService.Ns + "/Delete")] void Delete(string path, bool permanently);
  [OperationContract(Action = RepositoryService.Ns + "/Recover")] void Recover(string path);
  [OperationContract(Action = RepositoryService.Ns + "/Move")] void Move(string path, string target);
  [OperationContract(Action = RepositoryService.Ns + "/Share")] void Share(string project, string path, string toProject);
  [OperationContract(Action = RepositoryService.Ns + "/Branch")] void Branch(string path, string comment);
  [OperationContract(Action = RepositoryService.Ns + "/CreateLabel")] void CreateLabel(string path, string label);
  [OperationContract(Action = RepositoryService.Ns + "/Pin")] void Pin(string path, string version);
  [OperationContract(Action = RepositoryService.Ns + "/Unpin")] void Unpin(string path);
}

/// <summary>A version of a file, or a record in a project's history.</summary>
public class Version
{
  public int Number;
  public byte[] Content;
  public DateTime Date;
  public string User, Comment, Action;
}

/// <summary>What the links of a shared file have in common.</summary>
public class FileData
{
  public List<Version> Versions = new();
  public Dictionary<string, int> Labels = new(StringComparer.OrdinalIgnoreCase);
  public List<string> CheckedOutBy = new();
  public bool Binary;
  public int Links = 1;
}

public class Node
{
  public string Name;
  public Node Parent;
  public List<Node> Children;      // null for a file
  public FileData Data;            // null for a project
  public List<Version> Records = new();
  public bool Deleted;
  public int Pinned;
  public bool IsFile => Children == null;
  public string Path => Parent == null ? "/" : (Parent.Parent == null ? "" : Parent.Path) + "/" + Name;
  public List<Version> Versions => IsFile ? Data.Versions : Records;
  public Version Current => IsFile && Pinned > 0 ? Data.Versions[Pinned - 1] : Versions[^1];
}

public class Session
{
  public string User;
  public Queue<RepositoryItem> Cursor = new();
}

/// <summary>The repository and its sessions; every call takes the lock.</summary>
public class Repository
{
  public readonly Dictionary<string, string> Accounts;
  public readonly Dictionary<string, Session> Sessions = new();
  public readonly Node Root = new() { Name = "", Children = new() };
  DateTime last = DateTime.MinValue;

  public Repository(Dictionary<string, string> accounts)
  {
    Accounts = accounts;
    Root.Records.Add(new Version { Number = 1, Date = Now(), User = "admin", Action = "Created", Comment = "" });
  }

  /// <summary>A new date for each change, in whole milliseconds, never twice the same.</summary>
  public DateTime Now()
  {
    DateTime now = DateTime.Now;
    now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMillisecond));
    last = now > last ? now : last.AddMilliseconds(1);
    return last;
  }

  public static FaultException Fault(string message) => new FaultException(message);

  public Node Find(string path)
  {
    Node node = Root;
    foreach (string part in (path ?? "").Split('/', '\\', StringSplitOptions.RemoveEmptyEntries))
    {
      if (node.IsFile) return null;
      node = node.Children.Where(c => string.Equals(c.Name, part, StringComparison.OrdinalIgnoreCase))
        .OrderBy(c => c.Deleted).FirstOrDefault();
      if (node == null) return null;
    }
    return node;
  }

  public Node Resolve(string path)
  {
    return Find(path) ?? throw Fault("\"" + path + "\" is not an existing file or project");
  }

  public Node File(string path)
  {
    Node node = Resolve(path);
    if (!node.IsFile) throw Fault("\"" + path + "\" is a project, not a file");
    return node;
  }

  /// <summary>The parent project of a new item, which must not exist yet.</summary>
  public Node NewChild(string path, out string name)
  {
    string[] parts = (path ?? "").Split('/', '\\', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0) throw Fault("The root project already exists");
    name = parts[^1];
    Node parent = Resolve("/" + string.Join("/", parts, 0, parts.Length - 1));
    if (parent.IsFile || parent.Deleted) throw Fault("\"" + parent.Path + "\" is not an existing project");
    string childName = name;
    if (parent.Children.Any(c => string.Equals(c.Name, childName, StringComparison.OrdinalIgnoreCase)))
      throw Fault("\"" + path + "\" already exists");
    return parent;
  }

  public void Record(Node project, string user, string action, string comment)
  {
    project.Records.Add(new Version { Number = project.Records.Count + 1, Date = Now(), User = user, Action = action, Comment = comment ?? "" });
  }

  public Version AddVersion(FileData data, byte[] content, string user, string action, string comment)
  {
    var version = new Version { Number = data.Versions.Count + 1, Content = content, Date = Now(), User = user, Action = action, Comment = comment ?? "" };
    data.Versions.Add(version);
    return version;
  }

  /// <summary>A version number, or a label; null when neither names a version of the file.</summary>
  public static Version Pick(Node file, string version)
  {
    if (string.IsNullOrEmpty(version)) return file.Current;
    if (int.TryParse(version, out int number))
      return number >= 1 && number <= file.Data.Versions.Count ? file.Data.Versions[number - 1] : null;
    return file.Data.Labels.TryGetValue(version, out number) ? file.Data.Versions[number - 1] : null;
  }

  public static bool Passes(Node node, FilterOptions filter)
  {
    if (!filter.HasFlag(node.IsFile ? FilterOptions.FILE : FilterOptions.FOLDER)) return false;
    if (node.Deleted && !filter.HasFlag(FilterOptions.DELETED)) return false;
    if (!node.IsFile) return true;
    return (node.Data.CheckedOutBy.Count == 0 || filter.HasFlag(FilterOptions.CHECKED))
      && (!node.Data.Binary || filter.HasFlag(FilterOptions.BINARY))
      && (node.Data.Links < 2 || filter.HasFlag(FilterOptions.SHARED));
  }

  public static RepositoryItem Item(Node node, Version version, string user, bool markPinned)
  {
    var item = new RepositoryItem
    {
      Path = node.Path, IsFile = node.IsFile, Version = version.Number.ToString(), Comment = version.Comment,
      Action = version.Action, Timestamp = version.Date.ToFileTime(), User = user, IsDeleted = node.Deleted, Label = "",
      CheckedBy = ""
    };
    if (node.IsFile)
    {
      item.Label = string.Join(",", node.Data.Labels.Where(l => l.Value == version.Number).Select(l => l.Key));
      item.CheckedBy = string.Join(",", node.Data.CheckedOutBy);
      item.IsShared = node.Data.Links > 1;
      item.IsBinary = node.Data.Binary;
      item.IsPinned = markPinned && node.Pinned > 0;
    }
    return item;
  }

  public static IEnumerable<Node> Descendants(Node node)
  {
    if (node.IsFile) yield break;
    foreach (Node child in node.Children)
    {
      yield return child;
      foreach (Node grandChild in Descendants(child)) yield return grandChild;
    }
  }

  public static void Walk(Node node, bool recursive, Func<Node, bool> visit)
  {
    if (!visit(node) || node.IsFile) return;
    foreach (Node child in node.Children)
      if (recursive) Walk(child, true, visit); else visit(child);
  }
}

public class RepositoryService : IRepositoryService
{
  public const string Ns = "http://sccbridge.example/SCCBridge";
  const string Cookie = "SCCSession";
  readonly Repository repository;
  readonly IHttpContextAccessor http;

  public RepositoryService(Repository repository, IHttpContextAccessor http)
  {
    this.repository = repository;
    this.http = http;
  }

  Session Session()
  {
    string id = http.HttpContext.Request.Cookies[Cookie];
    if (id == null || !repository.Sessions.TryGetValue(id, out Session session)) throw Repository.Fault("Not logged in");
    return session;
  }

  T Locked<T>(Func<Session, T> action)
  {
    lock (repository) return action(Session());
  }

  void Locked(Action<Session> action)
  {
    lock (repository) action(Session());
  }

  public void Login(string name, string password, string database)
  {
    lock (repository)
    {
      if (name == null || !repository.Accounts.TryGetValue(name, out string known) || known != (password ?? ""))
        throw Repository.Fault("Invalid user name or password");
      string id = Guid.NewGuid().ToString("N");
      repository.Sessions[id] = new Session { User = name };
      http.HttpContext.Response.Cookies.Append(Cookie, id);
    }
  }

  public void Logout()
  {
    lock (repository) repository.Sessions.Remove(http.HttpContext.Request.Cookies[Cookie] ?? "");
  }

  public int OpenList(string path, string version, bool recursive, FilterOptions filter) => Locked(session =>
  {
    session.Cursor.Clear();
    Repository.Walk(repository.Resolve(path), recursive, node =>
    {
      bool listed = Repository.Passes(node, filter);
      Version picked = node.IsFile ? Repository.Pick(node, version) : node.Current;
      if (listed && picked != null)
        session.Cursor.Enqueue(Repository.Item(node, picked, session.User, filter.HasFlag(FilterOptions.PINNED)));
      // A listed project's children follow it; the children of one that is filtered out don't.
      return listed;
    });
    return session.Cursor.Count;
  });

  public int OpenHistory(string path, bool recursive, long from, long to) => Locked(session =>
  {
    Node root = repository.Resolve(path);
    var nodes = new List<Node> { root };
    if (recursive) nodes.AddRange(Repository.Descendants(root));
    var items = new List<(DateTime date, RepositoryItem item)>();
    foreach (Node node in nodes)
      foreach (Version version in node.Versions)
      {
        long time = version.Date.ToFileTime();
        if ((from != -1 && time < from) || (to != -1 && time > to)) continue;
        RepositoryItem item = Repository.Item(node, version, version.User, true);
        item.IsPinned = node.IsFile && node.Pinned == version.Number;
        items.Add((version.Date, item));
      }
    session.Cursor.Clear();
    foreach (var entry in items.OrderByDescending(i => i.date)) session.Cursor.Enqueue(entry.item);
    return session.Cursor.Count;
  });

  public RepositoryItem[] Fetch(int count) => Locked(session =>
  {
    var items = new List<RepositoryItem>();
    while (items.Count < count && session.Cursor.Count > 0) items.Add(session.Cursor.Dequeue());
    return items.ToArray();
  });

  public bool IsControlled(string path) => Locked(session =>
  {
    Node node = repository.Find(path);
    return node != null && !node.Deleted;
  });

  public void CreateProject(string path, string comment) => Locked(session =>
  {
    Node parent = repository.NewChild(path, out string name);
    var project = new Node { Name = name, Parent = parent, Children = new() };
    parent.Children.Add(project);
    repository.Record(project, session.User, "Created", comment);
    repository.Record(parent, session.User, "Added " + name, comment);
  });

  public long Add(string path, byte[] content, string comment, FileType type) => Locked(session =>
  {
    Node parent = repository.NewChild(path, out string name);
    content ??= new byte[0];
    var data = new FileData { Binary = type == FileType.BINARY || (type == FileType.AUTO_DETECT && Array.IndexOf(content, (byte)0) != -1) };
    Version version = repository.AddVersion(data, content, session.User, "Created", comment);
    parent.Children.Add(new Node { Name = name, Parent = parent, Data = data });
    repository.Record(parent, session.User, "Added " + name, comment);
    return version.Date.ToFileTime();
  });

  public byte[] Get(string path, string version, out long timestamp)
  {
    lock (repository)
    {
      Session();
      Version picked = Repository.Pick(repository.File(path), version) ?? throw Repository.Fault("Version \"" + version + "\" of \"" + path + "\" does not exist");
      timestamp = picked.Date.ToFileTime();
      return picked.Content;
    }
  }

  public byte[] CheckOut(string path, string comment, out long timestamp)
  {
    lock (repository)
    {
      Session session = Session();
      Node file = repository.File(path);
      if (file.Deleted) throw Repository.Fault("\"" + path + "\" is deleted");
      if (file.Pinned > 0) throw Repository.Fault("\"" + path + "\" is pinned and cannot be checked out");
      if (file.Data.CheckedOutBy.Count > 0)
        throw Repository.Fault("\"" + path + "\" is checked out by " + string.Join(", ", file.Data.CheckedOutBy));
      file.Data.CheckedOutBy.Add(session.User);
      timestamp = file.Current.Date.ToFileTime();
      return file.Current.Content;
    }
  }

  Node CheckedOutByMe(Session session, string path)
  {
    Node file = repository.File(path);
    if (!file.Data.CheckedOutBy.Contains(session.User, StringComparer.OrdinalIgnoreCase))
      throw Repository.Fault("\"" + path + "\" is not checked out by " + session.User);
    file.Data.CheckedOutBy.RemoveAll(user => string.Equals(user, session.User, StringComparison.OrdinalIgnoreCase));
    return file;
  }

  public long CheckIn(string path, byte[] content, string comment) => Locked(session =>
  {
    Node file = CheckedOutByMe(session, path);
    return repository.AddVersion(file.Data, content ?? new byte[0], session.User, "Checked in", comment).Date.ToFileTime();
  });

  public byte[] UndoCheckOut(string path, out long timestamp)
  {
    lock (repository)
    {
      Node file = CheckedOutByMe(Session(), path);
      timestamp = file.Current.Date.ToFileTime();
      return file.Current.Content;
    }
  }

  public void Delete(string path, bool permanently) => Locked(session =>
  {
    Node node = repository.Resolve(path);
    if (node.Parent == null) throw Repository.Fault("The root project cannot be deleted");
    if (permanently)
    {
      node.Parent.Children.Remove(node);
      foreach (Node gone in Repository.Descendants(node).Append(node).Where(n => n.IsFile)) gone.Data.Links--;
      repository.Record(node.Parent, session.User, "Destroyed " + node.Name, "");
    }
    else
    {
      if (node.Deleted) throw Repository.Fault("\"" + path + "\" is already deleted");
      node.Deleted = true;
      repository.Record(node.Parent, session.User, "Deleted " + node.Name, "");
    }
  });

  public void Recover(string path) => Locked(session =>
  {
    Node node = repository.Resolve(path);
    if (!node.Deleted) throw Repository.Fault("\"" + path + "\" is not deleted");
    node.Deleted = false;
    repository.Record(node.Parent, session.User, "Recovered " + node.Name, "");
  });

  public void Move(string path, string target) => Locked(session =>
  {
    Node node = repository.Resolve(path);
    if (node.Parent == null) throw Repository.Fault("The root project cannot be moved");
    Node into = repository.Find(target);
    string name = node.Name;
    // An existing project takes the item under its own name; anything else is a new path.
    Node parent = into != null && !into.IsFile ? into : repository.NewChild(target, out name);
    if (into != null && !into.IsFile && parent.Children.Any(c => string.Equals(c.Name, node.Name, StringComparison.OrdinalIgnoreCase)))
      throw Repository.Fault("\"" + parent.Path + "\" already holds " + node.Name);
    for (Node up = parent; up != null; up = up.Parent)
      if (up == node) throw Repository.Fault("A project cannot be moved into itself");
    node.Parent.Children.Remove(node);
    repository.Record(node.Parent, session.User, "Moved " + node.Name + " to " + parent.Path, "");
    node.Name = name;
    node.Parent = parent;
    parent.Children.Add(node);
    repository.Record(parent, session.User, "Moved " + name + " here", "");
  });

  public void Share(string project, string path, string toProject) => Locked(session =>
  {
    Node source = repository.Resolve(path);
    Node into = repository.Resolve(string.IsNullOrEmpty(toProject) ? project : toProject);
    if (into.IsFile) throw Repository.Fault("\"" + into.Path + "\" is not a project");
    ShareInto(session, source, into);
  });

  void ShareInto(Session session, Node source, Node into)
  {
    repository.NewChild(into.Path.TrimEnd('/') + "/" + source.Name, out _);
    var link = new Node { Name = source.Name, Parent = into, Data = source.Data, Children = source.IsFile ? null : new() };
    into.Children.Add(link);
    repository.Record(into, session.User, "Shared " + source.Path, "");
    if (source.IsFile) source.Data.Links++;
    else
    {
      link.Records.Add(new Version { Number = 1, Date = repository.Now(), User = session.User, Action = "Created", Comment = "" });
      foreach (Node child in source.Children.Where(c => !c.Deleted).ToList()) ShareInto(session, child, link);
    }
  }

  public void Branch(string path, string comment) => Locked(session =>
  {
    Node file = repository.File(path);
    if (file.Data.Links < 2) throw Repository.Fault("\"" + path + "\" is not shared");
    FileData old = file.Data;
    old.Links--;
    file.Data = new FileData { Binary = old.Binary, Versions = old.Versions.ToList(), Labels = new(old.Labels, StringComparer.OrdinalIgnoreCase) };
    repository.AddVersion(file.Data, file.Current.Content, session.User, "Branched", comment);
    file.Pinned = 0;
  });

  public void CreateLabel(string path, string label) => Locked(session =>
  {
    if (string.IsNullOrEmpty(label)) throw Repository.Fault("A label needs a name");
    Node node = repository.Resolve(path);
    if (!node.IsFile) repository.Record(node, session.User, "Labeled " + label, "");
    foreach (Node file in Repository.Descendants(node).Append(node).Where(n => n.IsFile))
      file.Data.Labels[label] = file.Current.Number;
  });

  public void Pin(string path, string version) => Locked(session =>
  {
    Node file = repository.File(path);
    Version picked = Repository.Pick(file, version) ?? throw Repository.Fault("Version \"" + version + "\" of \"" + path + "\" does not exist");
    if (file.Data.CheckedOutBy.Count > 0) throw Repository.Fault("\"" + path + "\" is checked out and cannot be pinned");
    file.Pinned = picked.Number;
    repository.Record(file.Parent, session.User, "Pinned " + file.Name + " at version " + picked.Number, "");
  });

  public void Unpin(string path) => Locked(session =>
  {
    Node file = repository.File(path);
    if (file.Pinned == 0) throw Repository.Fault("\"" + path + "\" is not pinned");
    file.Pinned = 0;
    repository.Record(file.Parent, session.User, "Unpinned " + file.Name, "");
  });
}
