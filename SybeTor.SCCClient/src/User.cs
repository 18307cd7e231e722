/*
 * Holds a source control user's connection and login settings, seeded from Config defaults at
 * construction and reached through IUser. Setting Server can also set Database. Setting
 * WorkingFolder normalizes the path and resets the repository path of that folder's Descriptor.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("D4A7795D-BB44-3F50-82F2-A82C8490D354")]
  public class User: IUser
  {
    public User()
    {
      // Config.Load runs on every construction, and the password starts empty rather than coming
      // from config.
      Config cfg = Config.Load();

      password = "";
      name = cfg.Connection.DefaultUser;
      database = cfg.Connection.DefaultDatabase;
      endpointUrl = cfg.Connection.EndpointURL;
      server = cfg.Connection.DefaultServiceURL;
      workingFolder = cfg.LocalFiles.WorkingFolder;
    }

    public string Database
    {
      get
      {
        return database;
      }
      set
      {
        database = value;
      }
    }

    public string Server
    {
      get
      {
        return server;
      }
      set
      {
        // The value "host;db" gives server "host" and database "db", and text after a second
        // semicolon is ignored. With no semicolon, Database is left unchanged.
        string[] pair = value.Split(';');

        server = pair[0];
        if (pair.Length > 1)
        {
          database = pair[1];
        }        
      }
    }

    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

    public string Password
    {
      get
      {
        return password;
      }
      set
      {
        password = value;
      }
    }

    public string WorkingFolder
    {
      get
      {
        return workingFolder;
      }
      set
      {
        string sdir = System.IO.Path.DirectorySeparatorChar.ToString();
        
        // Forward slashes become the platform separator and one trailing separator is dropped, so
        // on Windows "C:/work/" becomes "C:\work".
        workingFolder = value.Replace("/", sdir);
        if (workingFolder.EndsWith(sdir))
        {
          workingFolder = workingFolder.Substring(0, workingFolder.Length - 1);
        }

        // Each set points the folder's Descriptor at repository root "/".
        Descriptor d = Descriptor.GetInstance(workingFolder);
        
        d.RepositoryPath = "/";
      }
    }

    public string EndpointUrl
    {
      get
      {
        return endpointUrl;
      }
      set
      {
        endpointUrl = value;
      }
    }

    private string name;
    private string password;
    private string database;
    private string server;
    private string workingFolder;
    private string endpointUrl; 
  }
}
