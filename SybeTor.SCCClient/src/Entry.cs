using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
  /// <summary>
  /// Base class for repository entries. It provides information for file system
  /// info and repository info and path manipulations.
  /// </summary>
  [
  Guid("60784CA5-7747-3830-80E0-F0D5D141D05F"),
  ClassInterface(ClassInterfaceType.None)
  ]
  public class Entry: IEntry
  {
    /// <summary>
    /// Specifies if an entry is cloaked (excluded from processing)
    /// </summary>
    bool isCloaked = false;
    internal bool isCheckedout = false;
    internal string checkedBy;
    internal string version;
    internal string label;
    internal string comment;
    internal string action;
    internal bool isShared = false;
    internal bool isPinned = false;
    internal bool isBinary = false;
    internal bool isDeleted = false;
    internal long serverTimestamp;
    internal bool receivedFromServer = false;
    string name = "";
    string parent = "";
    string repository = "";
    internal bool isFile = true;
    internal string username = "";
    
    public Entry()
    {
    }
    
    private Entry(FileSystemInfo info)
    {
      isFile = info is FileInfo;
      LocalPath = info.FullName;
    }

    /// <summary>
    /// Casts <code>FileSystemInfo</code> object to <code>Entry</code>.<br/>
    /// </summary>
    /// <param name="info">
    /// So created entry owns Directory info of the <code>info</code> param.<br/>
    /// </param>
    /// <returns>
    /// Entry object that represents a file or a folder.<br/>
    /// </returns>
    public static implicit operator Entry(FileSystemInfo info)
    {
      // Detecting if info represents a file or a folder.
      // Creating an appropriate object.
      Entry entry = new Entry(info);
      // A file uses its parent folder's descriptor, and a folder uses its own.
      Descriptor descriptor = Descriptor.GetInstance(entry);
      string root = descriptor.RepositoryPath;
      
      // Determining Repository Path
      if(entry.isFile)
      {
        // This avoids "//" under a root mapping: root "/" with "f.txt" gives "/f.txt", and root
        // "/p" gives "/p/f.txt".
        if(root == "/")
          entry.repository = root + entry.name;
        else
          entry.repository = root + "/" + entry.name;
      }
      else
      {
        entry.repository = root;
      }
      
      // Determining a cloacked state.
      entry.isCloaked = descriptor.IsCloaked;
      
      // Return result.
      return entry;
    }

    /// <summary>
    /// Casts entry to a <code>FileInfo</code> object.
    /// </summary>
    /// <param name="entry">
    /// An entry to cast, must corresponds to a file.
    /// </param>
    public static explicit operator FileInfo(Entry entry)
    {
      if(!entry.isFile)
        throw new InvalidCastException(entry.LocalPath + " is a folder");

      return new FileInfo(entry.LocalPath);
    }

    /// <summary>
    /// Casts entry to a <code>DirectoryInfo</code> object.
    /// </summary>
    /// <param name="entry">
    /// An entry to cast, must corresponds to a folder.
    /// </param>
    public static explicit operator DirectoryInfo(Entry entry)
    {
      if(entry.isFile)
        throw new InvalidCastException(entry.LocalPath + " is a file");

      return new DirectoryInfo(entry.LocalPath);
    }

    /// <summary>
    /// Creates an instance of the entry object.<br/>
    /// </summary>
    /// <param name="WorkingFolder">
    /// Working folder.<br/>
    /// </param>
    /// <param name="Path">
    /// A repository path to the file.<br/>
    /// </param>
    /// <returns>
    /// An entry object that identifies a given repository project.<br/>
    /// </returns>
    public static Entry GetInstance(string WorkingFolder, string Path)
    {
      Entry result;
      
      if(@"/" == Path)
      {
        result = new DirectoryInfo(WorkingFolder);
      }
      else
      {
        // Plain concatenation, so the working folder and repository path are simply joined and
        // then normalised to local separators. For example "C:\\w" + "/p/f" becomes "C:\\w\\p\\f".
        string localPath = NormalizePath(WorkingFolder + Path);
        
        if(File.Exists(localPath))
          result = new FileInfo(localPath);
        else if(Directory.Exists(localPath))
          result = new DirectoryInfo(localPath);
        else
        {
          result = new Entry();
          result.LocalPath = localPath;
        }
      }
      
      // The repository path is set after construction because the implicit conversion fills in a
      // descriptor-derived path first.
      result.repository = Descriptor.NormalizePath(Path);

      if(result.Exists)
        return result;
        
      // File doesn't exist, finding out the parent directory.
      FindEntry(new DirectoryInfo(WorkingFolder), result);
      
      return result;
    }
    
    /// <summary>
    /// Creates an instance of the entry object.<br/>
    /// </summary>
    /// <param name="WorkingFolder">
    /// Working folder.<br/>
    /// </param>
    /// <param name="Path">
    /// A repository path to the file.<br/>
    /// </param>
    /// <param name="IsFile">
    /// Specifies if this entry is a file or a directory.<br/>
    /// </param>
    public static Entry GetInstance(string WorkingFolder, string Path, bool IsFile)
    {
      Entry result;
      
      if(@"/" == Path)
      {
        result = new DirectoryInfo(WorkingFolder);
      }
      else
      {
        string localPath = NormalizePath(WorkingFolder + Path);
        
        // The caller decides whether this is a file or a folder; it is not probed on disk as in
        // the overload above.
        if(IsFile)
          result = new FileInfo(localPath);
        else
          result = new DirectoryInfo(localPath);
      }
      
      result.repository = Descriptor.NormalizePath(Path);

      if(result.Exists)
        return result;
        
      FindEntry(new DirectoryInfo(WorkingFolder), result);
      
      return result;
    }

    /// <summary>
    /// Finds local folder/file for an entry.<br/>
    /// </summary>
    private static bool FindEntry(DirectoryInfo dir, Entry entry)
    {
      Descriptor dirDescriptor = Descriptor.GetInstance(dir);
      string dirPath = dirDescriptor.RepositoryPath;
      
      // Entry points to a folder
      if(dirPath == entry.repository)
      {
         entry.LocalPath = dirDescriptor.DirectoryName;
         entry.isCloaked = dirDescriptor.IsCloaked;
         entry.isFile = false;

         return true;
      }
      
      // Builds the candidate file path from this folder's mapping and the entry name, then
      // normalises it before comparing.
      string filePath = Descriptor.NormalizePath(dirPath + "/" + entry.name);
      // Entry points to a file
      if(filePath == entry.repository)
      {
         entry.LocalPath = System.IO.Path.Combine(dirDescriptor.DirectoryName, entry.name);
         entry.isCloaked = dirDescriptor.IsCloaked;
         entry.isFile = true;
         
         return true;
      }

      // We may search subfolders here, in case when computed value is a place holder for a
      // cloaked folder.
      foreach(DirectoryInfo child in dir.GetDirectories())
      {
        // Returns at the first match in directory enumeration order, so duplicate mappings resolve
        // to whichever is found first.
        if(FindEntry(child, entry))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Specifies is this entry is a file or a directory
    /// </summary>
    public bool IsFile
    {
      get 
      {
        return isFile;
      }
      set
      {
    	  isFile = value;
      }
    }
    
    /// <summary>
    /// Checks that the working copy exists on the disk
    /// </summary>
    public bool Exists
    {
      get 
      {
        return isFile ? File.Exists(LocalPath) : Directory.Exists(LocalPath);
      }
    }
    
    /// <summary>
    /// Returns a path of the repository entry in the working folder
    /// </summary>
    public string LocalPath
    {
      get 
      {
        return System.IO.Path.Combine(Parent, Name);
      }
      set
      {
        if((value == null) || (value.Length == 0))
        {
          name = "";
          parent = "";
          isFile = true;
        }
        else
        {
          // A path that does not exist keeps the current isFile value.
          if(File.Exists(value))
            isFile = true;
          else if(Directory.Exists(value))
            isFile = false;
            
          if(isFile)
          {
            FileInfo info = new FileInfo(value);
            
            name = info.Name;
            parent = info.DirectoryName;
          }
          else
          {
            DirectoryInfo info = new DirectoryInfo(value);
            
            name = info.Name;
            // A drive root has no parent; its name is the whole path.
            parent = info.Parent == null ? "" : info.Parent.FullName;
          }
        }
      }
    }
    
    /// <summary>
    /// Returns a repository path of the entry
    /// </summary>
    public string Path
    {
      get
      {
        return repository;
      }
      set
      {
        repository = Descriptor.NormalizePath(value);
      }
    }
    
    /// <summary>
    /// Returns name (with an extension) of an entry in the working folder
    /// </summary>
    public string Name
    {
      get 
      {
        // When no local name is set, the last segment of the repository path is used instead.
        if((name != null) && (name.Length > 0))
          return name;
        if((repository != null) && (repository.Length > 0))
          return System.IO.Path.GetFileName(repository);
        return "";
      }
    }
    
    /// <summary>
    /// Returns extension of an entry in the working folder
    /// </summary>
    public string Extension
    {
      get
      {
        return isFile ? System.IO.Path.GetExtension(Name) : "";
      }
    }

    /// <summary>
    /// Returns full path to a parent of an entry in the working folder 
    /// </summary>
    public string Parent
    {
      get 
      {
        return (parent == null) ? "" : parent;
      }
      set
      {
        parent = value;
      }
    }
    
    /// <summary>
    /// Checks if an entry is valid for the Source Safe repository
    /// </summary>
    public bool IsValid
    {
      get 
      {
        // Dot-prefixed names, which include descriptor files, and ".scc" files are never valid.
        // Neither is an entry with no repository path.
        return (!name.StartsWith(".")) && (!name.EndsWith(".scc")) &&
          (repository != null) && (repository.Length > 0);
      }
    }

    /// <summary>
    /// Returns File.LastWriteTime property converted to ftTime format.
    /// For new files present in repository only returns time stamp of the
    /// repository entry.<br/>
    /// </summary>
    public long Timestamp
    {
      get
      {
        FileSystemInfo info;
        
        if(isFile)
          info = new FileInfo(LocalPath);
        else
          info = new DirectoryInfo(LocalPath);

        return info.Exists ? info.LastWriteTime.ToFileTime() : serverTimestamp;
      }
      set
      {
        // Values below 100 are ignored; the comment marks them as untrusted.
        if(100 > value) // old timestamps are untrusted
          return;

        FileSystemInfo info;
        
        if(isFile)
          info = new FileInfo(LocalPath);
        else
          info = new DirectoryInfo(LocalPath);

        if(!info.Exists)
          return;

        FileAttributes oldAttributes = info.Attributes;

        // Read-only is cleared briefly so the times can be written, then the old attributes are
        // restored.
        info.Attributes &= ~FileAttributes.ReadOnly;
        info.LastWriteTime = DateTime.FromFileTime(value);
        // The creation time is set to the same value, because IsSynchronized and IsLatestVersion
        // compare both times with serverTimestamp.
        info.CreationTime = info.LastWriteTime;
        info.Attributes = oldAttributes;
      }
    }

    /// <summary>
    /// Returns repository version time stamp of the entry.
    /// </summary>
    public long ServerTimestamp
    {
      get
      {
        return serverTimestamp;
      }
    }

    /// <summary>
    /// Compares entry with IEntry.
    /// </summary>
    public bool Equals(IEntry entry)
    {
      if(isFile != entry.IsFile)
        return false;
      
      // Local paths are compared without regard to case. An empty repository path never matches by
      // Path.
      if(string.Compare(LocalPath, entry.LocalPath, true) == 0)
        return true;
      
      if((Path != null) && (Path.Length > 0) && (Path == entry.Path))
        return true;
      
      return false;
    }

    /// <summary>
    /// Specifies if an entry should not be processed locally.
    /// </summary>
    public bool IsCloaked
    {
      get 
      {
        return isCloaked;
      }
      set
      {
        if(isCloaked != value)
        {
          Descriptor descriptor = Descriptor.GetInstance(this);
          
          if(!isFile)
            descriptor.IsCloaked = value;

          isCloaked = descriptor.IsCloaked;
        }
      }
    }
    
    /// <summary>
    /// Checks if a local copy of an entry is outdated.
    /// </summary>
    /// <remarks>
    /// Entry is synchronized if it's local copy corresponds to the
    /// latest repository revision.
    /// </remarks>
    public bool IsSynchronized
    {
      get 
      {
        if(isFile)
        {
          string file = LocalPath;

          // Both the write time and the creation time must equal the server timestamp. Editing the
          // file changes the write time only, so the file is then no longer synchronized.
          return File.Exists(file) &&
                File.GetLastWriteTime(file).ToFileTime() == serverTimestamp &&
                File.GetCreationTime(file).ToFileTime() == serverTimestamp;
        }
        
        return Directory.Exists(LocalPath);        
      }
    }

    /// <summary>
    /// Checks if an entry is not outdated.
    /// </summary>
    /// <remarks>
    /// Entry is outdated if another user was changed it
    /// after retrieval.
    /// </remarks>
    public bool IsLatestVersion
    {
      get 
      {
        if(isFile)
        {
          string file = LocalPath;

          // Only the creation time is compared, so local edits still count as the latest version.
          return File.Exists(file) &&
                File.GetCreationTime(file).ToFileTime() == serverTimestamp;
        }
        
        return Directory.Exists(LocalPath);        
      }
    }

    /// <summary>
    /// Checks if an entry is checked out.
    /// </summary>
    public bool IsCheckedout
    {
      get 
      {
        return isCheckedout;
      }
    }
    
    /// <summary>
    /// return user names if the entry is checked out.
    /// </summary>
    public string[] CheckedBy
    {
      get 
      {
        // checkedBy is a comma-separated list of users.
        return isCheckedout ? checkedBy.Split(',') : null;
      }
    }
    
    /// <summary>
    /// Returns a version string for the entry.
    /// </summary>
    public string Version
    {
      get 
      {
        return version;
      }
    }

    /// <summary>
    /// Returns a label of the entry if the entry has been labeled.
    /// </summary>
    public string Label
    {
      get 
      {
        return label;
      }
    }

    /// <summary>
    /// Returns a comment for the current version of an entry.
    /// </summary>
    public string Comment
    {
      get 
      {
        return comment;
      }
    }
    
    /// <summary>
    /// Returns an action tha was taken from the entry version.
    /// </summary>
    public string Action
    {
      get 
      {
        return action;
      }
    }

    /// <summary>
    /// Checks if an entry is shared.
    /// </summary>
    public bool IsShared 
    {
      get 
      {
        return isShared;
      }
    }
    
    /// <summary>
    /// Checks is an entry is binary.
    /// </summary>
    public bool IsBinary
    {
      get 
      {
        return isBinary;
      }
    }

    /// <summary>
    /// Checks if an entry is pinned.
    /// </summary>
    public bool IsPinned 
    {
      get 
      {
        return isPinned;
      }
    }
    
    /// <summary>
    /// Checks if an entry is deleted.
    /// </summary>
    public bool IsDeleted 
    {
      get 
      {
        return isDeleted;
      }
    }

    /// <summary>
    /// Checks if an entry was received from the repository.
    /// </summary>
    public bool IsReceivedFromServer
    {
      get 
      {
        return receivedFromServer;
      }
    }

    /// <summary>
    /// Name of a user that performs current operation.
    /// </summary>
    public string Username
    {
      get 
      {
        return username;
      }
    }
    
    /// <summary>
    /// Checks if an entry is checked out to a specified user.
    /// </summary>
    /// <param name="UserName">
    /// A user name to check if it's checkout an entry.
    /// </param>
    public bool IsCheckedBy(string UserName)
    {
      if(!isCheckedout)
        return false;
      
      foreach(string user in checkedBy.Split(','))
        if(string.Compare(UserName, user, true) == 0)
          return true;
      
      return false;
    }

    /// <summary>
    /// Checks if an entry is checked out to a specified user only.
    /// </summary>
    /// <param name="UserName">
    /// A user name to check if it's checkout an entry.
    /// </param>
    public bool IsCheckedByUserOnly(string UserName)
    {
      // True only when checkedBy is exactly this one name, ignoring case.
      if(!isCheckedout || ((string.Compare(UserName, checkedBy, true) != 0)))
        return false;
      
      return true;
    }

    /// <summary>
    /// Describes an entry state.
    /// </summary>
    public int State
    {
      get 
      {
        // Bit flags: 1 file, 2 checked out, 4 by several users, 8 shared, 16 pinned, 32 binary, 64
        // deleted, 128 synchronized, 256 received from server, 512 latest. For example, a
        // checked-out binary file gives 1|2|32 = 35.
        int result = 0;
        
        if(isFile)
          result |= 1;
        if(isCheckedout)
        {
          result |= 2;
          if(checkedBy.IndexOf(",") != -1)
            result |= 4;
        }
        if(isShared)
          result |= 8;
        if(isPinned)
          result |= 16;
        if(isBinary)
          result |= 32;
        if(isDeleted)
          result |= 64;
        if(IsSynchronized)
          result |= 128;
        if(receivedFromServer)
          result |= 256;
        if(IsLatestVersion)
          result |= 512;

        return result;
      }
    }

    /// <summary>
    /// Updates check out state of an entry.
    /// </summary>
    internal void UpdateCheckoutState(bool checkout)
    {
      if(checkout)
      {
        // A user who is already listed is never added twice.
        if(!IsCheckedBy(username))
        {
          isCheckedout = true;
          if((checkedBy == null) || (checkedBy.Length == 0))
            checkedBy = username;
          else
            checkedBy = checkedBy + "," + username;
        }
      }
      else if(IsCheckedBy(username))
      {
        string[] users = checkedBy.Split(',');
          
        checkedBy = "";
        isCheckedout = false;
          
        // The list is rebuilt without username, in any letter case. isCheckedout stays true only
        // if someone else remains.
        foreach(string user in users)
        {
          if(string.Compare(user, username, true) != 0)
          {
            if(checkedBy.Length == 0)
              checkedBy += user;
            else
              checkedBy = checkedBy + "," + user;
              
            isCheckedout = true;
          }
        }
      }
    }

    /// <summary>
    /// Sets a local path using root repository path and local path.
    /// </summary>
    public void SetLocalPathRelativeTo(IEntry root)
    {
      if(root == null)
        return;
      
      string thisRoot = root.Path;
      string thisPath = root.LocalPath;
      
      // Paths are computed
      if(thisRoot == repository)
        LocalPath = thisPath;
      else if(thisRoot == "/")
        LocalPath = System.IO.Path.Combine(thisPath, repository.Substring(1));
      else if (repository.StartsWith(thisRoot + "/"))
        LocalPath = System.IO.Path.Combine(thisPath, repository.Substring(thisRoot.Length + 1));
      else
      {
        bool isRoot = false;

        // Repository and local paths are trimmed one level at a time together, until the entry's
        // path falls under the trimmed root or a drive root is reached. For example, root "/a/b"
        // at "C:\\w\\b" with entry "/a/c" trims to "/a" at "C:\\w", giving "C:\\w\\c".
        while(!isRoot && (thisRoot != @"/") && (!thisPath.EndsWith(":")))
        {
          // root is shorter than expected
          int separator = thisRoot.LastIndexOf(@"/");
            
          thisRoot = thisRoot.Substring(0, separator);
          separator = thisPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
          thisPath = thisPath.Substring(0, separator);
            
          isRoot = repository.StartsWith(thisRoot + "/");
        }
          
        if(isRoot)
          LocalPath = System.IO.Path.Combine(thisPath, repository.Substring(thisRoot.Length + 1));
      }
    }
    
    /// <summary>
    /// Sets a repository path using root repository path and local path.
    /// </summary>
    public void SetPathRelativeTo(IEntry root)
    {
      string thisPath = LocalPath;
      
      if((root == null) || (thisPath.Length == 0))
        return;
      
      string thisRoot = root.Path;
      string rootPath = root.LocalPath;
      
      if(rootPath == thisPath)
        repository = thisRoot;
      else
      {
        string dirSeparator = System.IO.Path.DirectorySeparatorChar + "";
        
        rootPath += dirSeparator;
        // The separator is appended first, so "C:\\w" does not match "C:\\wx".
        if(thisPath.StartsWith(rootPath))
        {
          if(thisRoot.EndsWith("/"))
            repository = thisRoot + thisPath.Substring(rootPath.Length).Replace(dirSeparator, "/");
          else
            repository = thisRoot + "/" + thisPath.Substring(rootPath.Length).Replace(dirSeparator, "/");
        }
      }
    }

    /// <summary>
    /// Converts / or \ into \.
    /// </summary>
    public static string NormalizePath(string path)
    {
      // Converts to the platform separator and keeps a leading separator, so an absolute path
      // stays absolute. For example "C:/a//b" becomes "C:\\a\\b" on Windows and "/a//b" becomes
      // "/a/b" here, while a lone "/" stays a single separator.
      if((path == null) || (path.Length == 0))
        return "";

      switch(path)
      {
      case "/":
      case "\\":
        return System.IO.Path.DirectorySeparatorChar + "";
      }
      
      bool first = true;
      string[] parts = path.Split(new char[] {'/', '\\'});
      StringBuilder result = new StringBuilder();

      if((path[0] == '/') || (path[0] == '\\'))
        result.Append(System.IO.Path.DirectorySeparatorChar);
      // A network path keeps both of its leading separators.
      if(path.StartsWith("\\\\"))
        result.Append(System.IO.Path.DirectorySeparatorChar);
      
      foreach(string part in parts)
      {
        if((part != null) && (part.Length > 0))
        {
          if(!first)
            result.Append(System.IO.Path.DirectorySeparatorChar);
          
          result.Append(part);
          first = false;
        }
      }

      return result.ToString();
    }
  }
}
