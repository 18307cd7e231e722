using System;
using System.IO;
using System.Collections;
using System.Text;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// Descriptor provides API for handling descriptor files in a working folder.
  /// </summary>
  /// <remarks>
  /// Descriptor files contain mapping information from working folder to a
  /// corresponding repository path.
  /// </remarks>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class Descriptor
  {
    /// <summary>
    /// Name of a descriptor file.
    /// </summary>
    public const string FILE_NAME = ".descriptor";

    /// <summary>
    /// A path level separator character ("/").
    /// </summary>
    public const string PathSeparator = "/";

    /// <summary>
    /// Returns an instance of a Descriptor object for a directory.
    /// </summary>
    /// <param name="dir">
    /// Directory object.
    /// </param>
    /// <returns>
    /// An instance corresponding to the specified directory.
    /// </returns>
    public static Descriptor GetInstance(DirectoryInfo dir)
    {
      // The cache is read under the lock that guards Add and Remove, so two threads never build
      // the same folder's descriptor.
      lock(InternalCache)
      {
        Descriptor result = (Descriptor)InternalCache[dir.FullName];

        if(result == null)
        {
          // The constructor adds itself to the cache only when the directory exists. Descriptors
          // for missing folders are rebuilt on every call.
          result = new Descriptor(dir);
        }
      
        return result;
      }
    }
    
    /// <summary>
    /// Returns descriptor of an entry.
    /// </summary>
    /// <param name="entry">
    /// An entry to get a descriptor for.
    /// </param>
    /// <remarks>
    /// Entry could be a file or a folder, accordingly a descriptor is taken as a descriptor
    /// for a parent directory or for the folder.
    /// </remarks>
    public static Descriptor GetInstance(Entry entry)
    {
      string dir = entry.IsFile ? entry.Parent : entry.LocalPath;
      
      return GetInstance(new DirectoryInfo(dir));
    }
    
    /// <summary>
    /// Returns descriptor of a directory.
    /// </summary>
    /// <param name="path">
    /// A directory to get a descriptor for.
    /// </param>
    public static Descriptor GetInstance(string path)
    {
      return GetInstance(new DirectoryInfo(path));
    }
    
    /// <summary>
    /// A private constuctor is called internally only.
    /// </summary>
    private Descriptor(DirectoryInfo dir)
    {
      folder = dir;
      
      if(dir != null)
        localPath = Path.Combine(dir.FullName, FILE_NAME);
      else
        localPath = "";

      // A null dir would throw here anyway, so dir must be non-null.
      if(dir.Exists)
      {
        if(File.Exists(localPath))
          Deserialize();

        lock(InternalCache)
        {
          // GetInstance holds this lock from its lookup on, so no other thread has cached the same
          // directory.
          InternalCache.Add(dir.FullName, this);
        }
      }
    }

    /// <summary>
    /// Writes settings into a descriptor file.
    /// </summary>
    private void Serialize()
    {
      // The file is stored hidden and read-only, so Normal must be set before StreamWriter can
      // overwrite it.
      FileInfo file = new FileInfo(localPath);

      if(file.Exists)
        file.Attributes = FileAttributes.Normal;
      else if(!file.Directory.Exists)
        file.Directory.Create();

      using(StreamWriter writer = new StreamWriter(localPath))
      {
        // The format is a single line, "path" or "path;true" when cloaked. Deserialize splits that
        // line on ';'.
        if(isCloaked)
          writer.WriteLine("{0};true", repositoryPath);
        else
          writer.WriteLine(repositoryPath);
      }

      File.SetAttributes(localPath, FileAttributes.ReadOnly | FileAttributes.Hidden);
    }
    
    /// <summary>
    /// Reads settings from a descriptor file.
    /// </summary>
    private void Deserialize()
    {
      if(File.Exists(localPath))
      {
        string[] fields;
        
        using(StreamReader reader = new StreamReader(localPath))
        {
          // An empty file holds no mapping, like a missing one.
          string line = reader.ReadLine();
          fields = (line == null ? "" : line).Split(new char[] {';'});
        }
        
        repositoryPath = fields[0];
        isCloaked = (fields.Length > 1) && ("true" == fields[1]);
      }
    }
    
    /// <summary>
    /// Determines if an entry refelcts a file object in NTFS
    /// </summary>
    private bool Acceptable(Entry entry)
    {
      return entry.IsValid && entry.IsFile;
    }
    
    /// <summary>
    /// Returns <code>true</code> if descriptor exists and false otherwise,
    /// so <code>RepositoryPath</code> returns <code>false</code> for non cloacked folders too.
    /// </summary>
    public bool Exists
    {
      get
    	{
    		return File.Exists(localPath);
    	}
    }
    
    /// <summary>
    /// Determines a repository project path for a folder controlled by this descriptor.<br/>
    /// If a descriptor file doesn't exist then a repository path is taken
    /// from a descriptor in a closest ancestor directory (one that has a descriptor).<br/>
    /// If a rpository path can't be determined an empty string is returned.
    /// </summary>
    /// <returns>
    /// Repository path or an empty string
    /// </returns>
    public string RepositoryPath
    {
      get 
      {
        if((repositoryPath != null) && (repositoryPath.Length > 0))
          return repositoryPath;
        // A folder without a parent is a root (a drive or "/"), which ends the climb up to
        // ancestors with an empty result.
        if((folder == null) || (folder.Parent == null))
          return "";
        
        Descriptor parent = GetInstance(folder.Parent);
        string parentRoot = parent.RepositoryPath;
        
        // The folder name is appended to the nearest ancestor's mapping. For example, parent "/a"
        // with folder "b" gives "/a/b", and root "/" gives "/b". Without a mapping above it the
        // folder has none either.
        if(parentRoot.Length == 0)
          return "";
        if(parentRoot == "/")
          return "/" + folder.Name;
        else
          return parentRoot + "/" + folder.Name;
      }
      set
      {
        // The raw value is compared before it is normalised, so the same path in another spelling
        // is still rewritten to disk.
        if(repositoryPath != value)
        {
          repositoryPath =  NormalizePath(value);
          Serialize();
        }
      }
    }
    
    /// <summary>
    /// Returns the full name of the directory for this descriptor.
    /// </summary>
    public string DirectoryName
    {
      get
      {
        return folder.FullName;
      }
    }

    /// <summary>
    /// Deletes a descriptor file and cached information.
    /// </summary>
    public void Delete()
    {
      lock(InternalCache)
      {
        if(File.Exists(localPath))
        {
          File.SetAttributes(localPath, FileAttributes.Normal);
          File.Delete(localPath);
        }

        InternalCache.Remove(folder.FullName);
      }
    }
    
    /// <summary>
    /// Specifies if a corresponding folder should be displayed in cloacked state.
    /// </summary>
    public bool IsCloaked
    {
      get 
      {
        // A root mapping stops inheritance, so the root's own flag is returned.
        if(isCloaked || (repositoryPath == "/"))
          return isCloaked;
        if ((folder == null) || (folder.Parent == null))
          return false;
        
        // Folders inherit cloaking from the nearest ancestor, up to the root.
        Descriptor parent = GetInstance(folder.Parent);
        
        return parent.IsCloaked;
      }
      set
      {
        if(isCloaked != value)
        {
          isCloaked = value;
          Serialize();
        }
      }
    }
    
    /// <summary>
    /// Produces "/a/b" form. Empty segments and mixed separators collapse, so "a\\b/" becomes
    /// "/a/b". A leading "\"$" prefix is stripped up to the closing quote, so "\"$/x/y\"" becomes
    /// "/x/y".
    /// </summary>
    public static string NormalizePath(string path)
    {
      if((path == null) || (path.Length == 0))
        return "";
      switch(path)
      {
      case "/":
      case "\\":
        return "/";
      }
      
      if(path.StartsWith("\"$"))
      {
        int Index = path.IndexOf("\"", 2);

        path = (Index != -1) ? path.Substring(2, Index - 2) : path.Substring(2);
      }
      
      StringBuilder Result = new StringBuilder();
      string[] Parts = path.Split(new char[]{'/', '\\'});
      
      foreach(string Part in Parts)
      {
        if(Part.Length > 0)
        {
          Result
            .Append(PathSeparator)
            .Append(Part);
        }
      }

      return Result.ToString();
    }

    /// <summary>
    /// Global cache of descriptor objects, key - full dir path
    /// </summary>
    private static Hashtable InternalCache = new Hashtable();
    
    /// <summary>
    /// Directory object corresponding to this descriptor
    /// </summary>
    DirectoryInfo folder;
    
    /// <summary>
    /// Local path of the descriptor file
    /// </summary>
    string localPath;

    /// <summary>
    /// Repository path taken from descriptor file.
    /// </summary>
    string repositoryPath = "";
    
    /// <summary>
    /// Folder representd by the descriptor is cloaked.
    /// </summary>
    bool isCloaked;
    
  }
}
