/*
 * Runs source control commands for a COM client by routing each call to a command object that
 * talks to a shared service provider, then wraps the resulting list of entries in an iterator. The
 * provider is created on demand and replaced when it is missing or disposed, and each command
 * object is built on first use. Login sets up an entry cache when the configured lifetime is
 * positive; most commands add their results to it, delete clears it, and List and IsControlled
 * answer from it when they can. Logout drops the session, the cache and every command object.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Net.Sockets;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

using Microsoft.Web.Services2;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
[Guid("6C6FEAAC-3435-4c83-BF61-D8A75AC9546C")]
[ClassInterface(ClassInterfaceType.None)]
public class CommandProcessor: ICommandProcessor
{
  /// <summary>
  /// Exists only so that Initialize can be started asynchronously with BeginInvoke.
  /// </summary>
  private delegate void InitializeCallback();

  private ServiceProvider service;

  private Add cmdAdd;
  private Delete cmdDelete;
  private Destroy cmdDestroy;
  private Get cmdGet;
  private CheckIn cmdCheckIn;
  private CheckOut cmdCheckOut;
  private UndoCheckOut cmdUndoCheckOut;
  private Diff cmdDiff;
  private List cmdList;
  private History cmdHistory;

  private InvalidateDelegate CacheInvalidate;

  private Config config;

  private EntryCache cache = null;
  /// <summary>
  /// Twenty seconds expressed in ticks; the constructor overwrites it with the value from
  /// Cache.GetCacheItemLifeTime.
  /// </summary>
  private long cacheLifeTime = 20 * TimeSpan.TicksPerSecond;
  
  /// <summary>
  /// Initialize runs in the background through BeginInvoke, so the constructor continues without
  /// waiting for it.
  /// </summary>
  public CommandProcessor()
  {
    // Warming up.
    new InitializeCallback(Initialize).BeginInvoke(null, null);

    cacheLifeTime = Cache.GetCacheItemLifeTime();
    config = Config.Load();
  }

  private void Initialize()
  {
    new RepositoryWse();
    Logger.Info("CommandProcessor is initialized");
  }

  private ServiceProvider GetService()
  {
    if ((service == null) || service.disposed)
      service = new ServiceProvider();

    return service;
  }

  public IRepositoryServiceProvider Service
  {
    get {return GetService();}
  }

  /// <summary>
  /// The cache is built only when the lifetime is above zero; with zero or less, cache stays null
  /// and every method skips caching. Each login replaces any previous cache with a new one.
  /// </summary>
  public void Login(IUser user, int timeout)
  {
    GetService().Login(user, timeout);

    if (cacheLifeTime > 0)
    {
      cache = new EntryCache(cacheLifeTime);
      CacheInvalidate = new InvalidateDelegate(cache.Invalidate);
    }
  }

  /// <summary>
  /// Command objects are nulled so the next call builds them again against whatever provider
  /// GetService returns then.
  /// </summary>
  public void Logout()
  {
    if (service != null)
      service.Logout();

    if (cache != null)
      cache.Clear();

    cache = null;
    CacheInvalidate = null;

    cmdAdd = null;
    cmdDelete = null;
    cmdDestroy = null;
    cmdGet = null;
    cmdCheckIn = null;
    cmdCheckOut = null;
    cmdUndoCheckOut = null;
    cmdDiff = null;
    cmdList = null;
    cmdHistory = null;
  }
  
  public IListIterator Add(IEntry entry, CommandOptions options, 
    string comments, FileType type)
  {
    if (cmdAdd == null)
      cmdAdd = new Add(GetService());

    // The configured SetCurrentTime setting is added to the caller's options with a bitwise OR, so
    // it can only switch the flag on.
    if (config.LocalFiles.SetCurrentTime)
      options |= CommandOptions.SetCurrentTime;

    ArrayList list = cmdAdd.Execute(entry as Entry, options, comments, type);

    if (cache != null)
      cache.Add(list);

    return new ListIterator(list);
  }

  /// <summary>
  /// A permanent delete uses Destroy and any other delete uses Delete. In both cases the whole
  /// cache is cleared rather than updated.
  /// </summary>
  public IListIterator Delete(IEntry entry, CommandOptions options, bool permanently)
  {
    ArrayList list;

    if (permanently)
    {
      if (cmdDestroy == null)
        cmdDestroy = new Destroy(GetService());

      list = cmdDestroy.Execute(entry as Entry, options); 
    }
    else
    {
      if (cmdDelete == null)
        cmdDelete = new Delete(GetService());

      list = cmdDelete.Execute(entry as Entry, options); 
    }

    if (cache != null)
      cache.Clear();

    return new ListIterator(list);
  }
  
  public IListIterator Get(IEntry entry, CommandOptions options)
  {
    if (cmdGet == null)
      cmdGet = new Get(GetService());

    if (config.LocalFiles.SetCurrentTime)
      options |= CommandOptions.SetCurrentTime;
    // Get is the only command that also adds OverwriteCheckedOutFiles, and only when the
    // configuration asks for it.
    if (config.SourceControl.OverwriteCheckedoutFiles)
      options |= CommandOptions.OverwriteCheckedOutFiles;

    ArrayList list = cmdGet.Execute(entry as Entry, options);

    if (cache != null)
      cache.Add(list);

    return new ListIterator(list);
  }

  public IListIterator CheckIn(IEntry entry, 
    CommandOptions options, string comments)
  {
    if (cmdCheckIn == null)
      cmdCheckIn = new CheckIn(GetService());
      
    if (config.LocalFiles.SetCurrentTime)
      options |= CommandOptions.SetCurrentTime;

    ArrayList list = cmdCheckIn.Execute(entry as Entry, options, comments);

    if (cache != null)
      cache.Add(list);

    return new ListIterator(list);
  }

  public IListIterator CheckOut(IEntry entry, CommandOptions options, string comments)
  {
    if (cmdCheckOut == null)
      cmdCheckOut = new CheckOut(GetService());

    if (config.LocalFiles.SetCurrentTime)
      options |= CommandOptions.SetCurrentTime;

    ArrayList list = cmdCheckOut.Execute(entry as Entry, options, comments);

    if (cache != null)
      cache.Add(list);

    return new ListIterator(list);
  }
  
  public IListIterator UndoCheckOut(IEntry entry, CommandOptions options)
  {
    if (cmdUndoCheckOut == null)
      cmdUndoCheckOut = new UndoCheckOut(GetService());

    if (config.LocalFiles.SetCurrentTime)
      options |= CommandOptions.SetCurrentTime;

    ArrayList list = cmdUndoCheckOut.Execute(entry as Entry, options);

    if (cache != null)
      cache.Add(list);

    return new ListIterator(list);
  }

  /// <summary>
  /// The cache is used only when it exists and history is false, and only for a file or a
  /// non-recursive request. A hit returns a one-item list without contacting the service.
  /// </summary>
  public IListIterator List(IEntry entry, bool recursive, bool history)
  {
    // Prepare to get from cache.
    ArrayList list;
    bool cached = (cache != null) && !history;
    Entry item;

    if (cached)
      if (!recursive || entry.IsFile)
      {
        item = cache[entry.Path];

        if (item != null)
        {
          list = new ArrayList();
          list.Add(item);

          return new ListIterator(list);
        }

        // On a cache miss for a file whose name ends in "proj", the parent folder is listed
        // recursively to fill the cache. The entry is then returned if it is now cached, or an
        // empty list if it is not.
        if (entry.IsFile && entry.Name.EndsWith("proj"))
        {
          // Refresh cache. Read parent folder recursively.
          item = new DirectoryInfo(entry.Parent);
          // Strips the name and its separator from the path, e.g. "/a/b.proj" (length 9) with name
          // "b.proj" (length 6) gives Substring(0, 9 - 6 - 1) = "/a".
          item.Path = entry.Path.Substring(0, entry.Path.Length - entry.Name.Length - 1);

          if (cmdList == null)
            cmdList = new List(GetService());
          cache.Add(cmdList.Execute(item, CommandOptions.Recursive));

          // Now item is in cache.
          item = cache[entry.Path];

          list = new ArrayList();
        
          if (item != null)
            list.Add(item);
        
          return new ListIterator(list);
        }
      }

    Command cmd;

    if (history)
    {
      if (cmdHistory == null)
        cmdHistory = new History(GetService());
      cmd = cmdHistory;
    }
    else
    {
      if (cmdList == null)
        cmdList = new List(GetService());
      cmd = cmdList;
    }

    list = cmd.Execute(entry as Entry, 
      recursive ? CommandOptions.Recursive : CommandOptions.None);

    // cached is false for history requests, so history results never enter the cache.
    if (cached)
      cache.Add(list);

    return new ListIterator(list);
  }
  
  public bool IsControlled(IEntry entry)
  {
    // A cached entry counts as controlled without a service call; otherwise the service decides.
    if ((cache != null) && (cache[entry.Path] != null))
      return true;

    return GetService().IsControlled(entry.Path);
  }

  public bool IsDifferent(string path, string localpath)
  {
    if (cmdDiff == null)
      cmdDiff = new Diff(GetService());

    Entry entry = new Entry();
    
    entry.Path = path;
    entry.LocalPath = localpath;

    // The check runs before Diff, so a local path that does not exist raises FileNotFoundException
    // instead of being compared.
    if (!entry.Exists)
      throw new FileNotFoundException(localpath);

    bool result = false;

    // Any item returned by Diff marks the file as different and starts an asynchronous
    // invalidation of the cache bound at login.
    if (cmdDiff.Execute(entry, CommandOptions.None).Count > 0)
    {
      if (cache != null)
        CacheInvalidate.BeginInvoke(null, null);

      result = true;
    }

    Logger.Info("IsDifferent({0}, {1}): {2}.", path, localpath, result);

    return result;
  }
    
}
} // End of SybeTor.SCCClient namespace
