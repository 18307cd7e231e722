using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;
using SybeTor.SCCClient.auxiliary;
using SybeTor.Utils;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// A session with the SCC web service, through which the commands make their calls. The session
  /// is kept by a cookie, so the listing that Fetch reads belongs to this provider alone.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  public class ServiceProvider : IRepositoryServiceProvider, IDisposable
  {
    public ServiceProvider()
    {
    }

    /// <summary>
    /// Opens a session of its own as the same user, with the same network credentials.
    /// </summary>
    public ServiceProvider(ServiceProvider service)
    {
      credentials = service.credentials;
      proxy = service.proxy;
      timeout = service.timeout;

      if (service.IsConnected)
        Login(service.client, service.timeout);
    }

    ~ServiceProvider()
    {
      Dispose(false);
    }

    #region Session

    /// <summary>
    /// Logs in at the service that user.Server names. When the service asks for network
    /// credentials (HTTP 401), the NetworkLogin dialog asks the user for them and the login is
    /// tried again; cancelled, the login fails.
    /// </summary>
    public void Login(IUser user, int timeout)
    {
      RepositoryWse wse = new RepositoryWse();

      wse.Url = user.Server;
      wse.Timeout = timeout;
      wse.CookieContainer = new CookieContainer();
      wse.Credentials = credentials;
      if (proxy != null)
        wse.Proxy = proxy;

      while (true)
      {
        try
        {
          wse.Login(user.Name, user.Password, user.Database);
          break;
        }
        catch (WebException e)
        {
          HttpWebResponse response = e.Response as HttpWebResponse;

          if ((response == null) || (response.StatusCode != HttpStatusCode.Unauthorized))
            throw;

          NetworkLogin dialog = new NetworkLogin(user.Server);

          if (DialogResult.OK != dialog.ShowDialog())
            throw;

          credentials = dialog.Credentials;
          wse.Credentials = credentials;
          if (dialog.UseProxy)
          {
            proxy = dialog.Proxy;
            wse.Proxy = proxy;
          }
        }
      }

      service = wse;
      client = user;
      this.timeout = timeout;
    }

    public void Logout()
    {
      if (service != null)
        service.Logout();

      service = null;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposed && disposing && IsConnected)
        Logout();

      disposed = true;
    }

    #endregion

    #region IRepositoryServiceProvider

    public bool IsConnected
    {
      get
      {
        return (service != null) && !disposed;
      }
    }

    public void Abort()
    {
      if (service != null)
        service.Abort();
    }

    public IUser Client
    {
      get
      {
        return client;
      }
    }

    /// <summary>
    /// Timeout of a call in milliseconds.
    /// </summary>
    public int Timeout
    {
      get
      {
        return timeout;
      }
      set
      {
        timeout = value;
        if (service != null)
          service.Timeout = value;
      }
    }

    #endregion

    #region Listings

    /// <summary>
    /// Opens a listing of an item and its children (all descendants when recursive) at a version,
    /// for Fetch to read; returns the count of listed items.
    /// </summary>
    public int OpenList(string path, string version, bool recursive, FilterOptions filter)
    {
      return service.OpenList(path, version, recursive, filter);
    }

    /// <summary>
    /// Opens the history of an item between two file times (-1 for no bound), for Fetch to read.
    /// </summary>
    public int OpenHistory(string path, bool recursive, long from, long to)
    {
      return service.OpenHistory(path, recursive, from, to);
    }

    /// <summary>
    /// Reads up to count items of the open listing, as entries placed in the working folder.
    /// </summary>
    public IEntry[] Fetch(int count)
    {
      RepositoryItem[] items = service.Fetch(count);
      IEntry[] entries = new IEntry[items == null ? 0 : items.Length];

      for (int i = 0; i < entries.Length; i++)
      {
        RepositoryItem item = items[i];
        Entry entry = Entry.GetInstance(client.WorkingFolder, item.Path, item.IsFile);

        entry.isFile = item.IsFile;
        entry.version = item.Version;
        entry.label = item.Label;
        entry.comment = item.Comment;
        entry.action = item.Action;
        entry.checkedBy = item.CheckedBy;
        entry.isCheckedout = (item.CheckedBy != null) && (item.CheckedBy.Length > 0);
        entry.isShared = item.IsShared;
        entry.isPinned = item.IsPinned;
        entry.isBinary = item.IsBinary;
        entry.isDeleted = item.IsDeleted;
        entry.serverTimestamp = item.Timestamp;
        entry.username = item.User;
        entry.receivedFromServer = true;

        entries[i] = entry;
      }

      return entries;
    }

    public bool IsControlled(string path)
    {
      return service.IsControlled(path);
    }

    #endregion

    #region Changes

    public void CreateProject(string path, string comment)
    {
      service.CreateProject(path, comment);
    }

    /// <summary>
    /// Adds a file; returns the time stamp of its first version.
    /// </summary>
    public long Add(string path, Stream content, string comment, FileType type)
    {
      return service.Add(path, ReadAll(content), comment, type);
    }

    public Stream Get(string path, out long ticks)
    {
      return new MemoryStream(service.Get(path, null, out ticks));
    }

    /// <summary>
    /// A version of a file: a version number or a label.
    /// </summary>
    public Stream GetVersion(string path, string version, out long ticks)
    {
      return new MemoryStream(service.Get(path, version, out ticks));
    }

    public Stream CheckOut(string path, string comment, out long ticks)
    {
      return new MemoryStream(service.CheckOut(path, comment, out ticks));
    }

    /// <summary>
    /// Checks a file out without its content; returns the time stamp of its version.
    /// </summary>
    public long SilentCheckOut(string path, string comment)
    {
      long ticks;

      service.CheckOut(path, comment, out ticks);
      return ticks;
    }

    /// <summary>
    /// Checks a file in; returns the time stamp of the new version.
    /// </summary>
    public long CheckIn(string path, Stream content, string comment)
    {
      return service.CheckIn(path, ReadAll(content), comment);
    }

    public Stream UndoCheckOut(string path, out long ticks)
    {
      return new MemoryStream(service.UndoCheckOut(path, out ticks));
    }

    public long SilentUndoCheckOut(string path)
    {
      long ticks;

      service.UndoCheckOut(path, out ticks);
      return ticks;
    }

    public void Delete(string path, bool permanently)
    {
      service.Delete(path, permanently);
    }

    public void Recover(string path)
    {
      service.Recover(path);
    }

    public void Move(string path, string target)
    {
      service.Move(path, target);
    }

    public void Share(string project, string path, string toProject)
    {
      service.Share(project, path, toProject);
    }

    public void Branch(string path, string comment)
    {
      service.Branch(path, comment);
    }

    public void CreateLabel(string path, string label)
    {
      service.CreateLabel(path, label);
    }

    public void Pin(string path, string version)
    {
      service.Pin(path, version);
    }

    public void Unpin(string path)
    {
      service.Unpin(path);
    }

    #endregion

    private static byte[] ReadAll(Stream stream)
    {
      MemoryStream buffer = new MemoryStream();

      StreamHelper.DoCopy(stream, buffer);
      return buffer.ToArray();
    }

    private RepositoryWse service;
    private IUser client;
    private int timeout;
    private ICredentials credentials;
    private WebProxy proxy;
    internal bool disposed = false;
  }
}
