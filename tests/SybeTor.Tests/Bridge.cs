using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SybeTor.SCCClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SybeTor.Tests
{
  /// <summary>
  /// Starts the server stand-in (stubs/SCCBridge) on a free loopback port, once per test run, with
  /// the settings of the client kept in a folder of its own.
  /// </summary>
  public static class Bridge
  {
    public static readonly string Root = FindRoot();
    public static readonly string Url;
    public static readonly string Temp = Path.Combine(Path.GetTempPath(), "sybetor-tests-" + Process.GetCurrentProcess().Id);
    /// <summary>The process of the first stand-in, the one at Url.</summary>
    public static Process Server { get { return server; } }
    static Process server;

    static Bridge()
    {
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Temp, "config"));
      Url = Start("--user alice:secret --user bob:hunter2");
    }

    /// <summary>Starts one more stand-in with other arguments; it ends with the test run.</summary>
    public static string Start(string arguments)
    {
      int port = FreePort();
      string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "SCCBridge", "bin"), "SCCBridge.dll", SearchOption.AllDirectories)
        .OrderByDescending(File.GetLastWriteTime).First();
      Process process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port} {arguments}")
      {
        UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
      });
      process.OutputDataReceived += delegate { };
      process.ErrorDataReceived += delegate { };
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();
      server = server ?? process;
      // xunit runs the tests in an AppDomain of its own, which is unloaded before the process ends.
      EventHandler stop = delegate { try { process.Kill(); } catch { } };
      AppDomain.CurrentDomain.ProcessExit += stop;
      AppDomain.CurrentDomain.DomainUnload += stop;
      for (int i = 0; i < 300; i++)
      {
        try { using (new TcpClient("127.0.0.1", port)) return $"http://127.0.0.1:{port}/Repository.asmx"; }
        catch (SocketException) { Thread.Sleep(100); }
      }
      throw new TimeoutException("the server stand-in did not start");
    }

    static int FreePort()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    static string FindRoot()
    {
      string dir = AppDomain.CurrentDomain.BaseDirectory;
      while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
      return dir;
    }

    /// <summary>A new, empty working folder.</summary>
    public static string Folder(string name)
    {
      string folder = Path.Combine(Temp, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
      Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>A user of the stand-in, with a working folder of its own mapped to the root.</summary>
    public static User User(string name = "alice", string password = "secret", string url = null)
    {
      User user = new User();
      user.Server = url ?? Url;
      user.Name = name;
      user.Password = password;
      user.WorkingFolder = Folder(name);
      return user;
    }

    /// <summary>A command processor logged in as a user, as the IDE's bridge uses it.</summary>
    public static CommandProcessor Login(User user)
    {
      CommandProcessor processor = new CommandProcessor();
      processor.Login(user, 30000);
      return processor;
    }

    public static string Write(string folder, string relative, string text)
    {
      string path = Path.Combine(folder, relative);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, text);
      return path;
    }
  }
}
