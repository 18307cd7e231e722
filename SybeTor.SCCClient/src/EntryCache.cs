using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// Entries got from the repository, by repository path, each kept for a lifetime in ticks.
  /// </summary>
  [ComVisible(false)]
  public class EntryCache
  {
    public EntryCache(long lifeTime)
    {
      this.lifeTime = lifeTime;
    }

    /// <summary>
    /// When set, each read of an entry starts its lifetime again.
    /// </summary>
    public bool RenewedLifeTime = false;

    public void Add(ArrayList entries)
    {
      Add((IEntry[])entries.ToArray(typeof(IEntry)));
    }

    public void Add(IEntry[] entries)
    {
      long expires = DateTime.Now.Ticks + lifeTime;

      lock (items)
      {
        foreach (IEntry entry in entries)
          items[entry.Path] = new CacheItem((Entry)entry, expires);
      }
    }

    /// <summary>
    /// The entry of a repository path, or null when it is absent or expired.
    /// </summary>
    public Entry this[string path]
    {
      get
      {
        lock (items)
        {
          CacheItem item = (CacheItem)items[path];

          if (item == null)
            return null;

          long now = DateTime.Now.Ticks;

          if (item.expires < now)
          {
            items.Remove(path);
            return null;
          }

          if (RenewedLifeTime)
            item.expires = now + lifeTime;

          return item.entry;
        }
      }
    }

    public void Clear()
    {
      lock (items)
      {
        items.Clear();
      }
    }

    /// <summary>
    /// Drops every entry, so each is read from the repository again.
    /// </summary>
    public void Invalidate()
    {
      Clear();
    }

    private class CacheItem
    {
      public CacheItem(Entry entry, long expires)
      {
        this.entry = entry;
        this.expires = expires;
      }

      public Entry entry;
      public long expires;
    }

    private Hashtable items = new Hashtable();
    private long lifeTime;
  }

  /// <summary>
  /// Cache settings.
  /// </summary>
  [ComVisible(false)]
  public class Cache
  {
    /// <summary>
    /// The lifetime of a cached entry in ticks: the configured refresh time. Zero or less leaves
    /// caching off.
    /// </summary>
    public static long GetCacheItemLifeTime()
    {
      return Config.Load().MainForm.RefreshTime * TimeSpan.TicksPerMillisecond;
    }
  }
}
