/*
 * Declares the COM-visible contracts of a source-control client. IEntry describes one file or
 * folder with its local and server paths and its version-control state. ICommandProcessor runs
 * commands on an IEntry, and each command returns an IListIterator over the entries it yields.
 * IRepositoryServiceProvider reports the connection and holds its IUser and timeout.
 */
using System;

namespace SybeTor.SCCClient {

  #region IEntry

  /// <summary>
  /// The Guid attribute fixes the COM interface identity, so COM callers bind to this identifier
  /// rather than to the .NET name.
  /// </summary>
  [ System.Runtime.InteropServices.Guid("39D87B62-E23A-3E40-954E-3BDBF9BD48C8") ]
  public interface IEntry {

    #region Public properties

    bool IsFile { get; set; }
    bool Exists { get; }

    string LocalPath { get; set; }
    string Path { get; set; }
    string Name { get; }
    string Extension { get; }

    void SetLocalPathRelativeTo(IEntry root);
    void SetPathRelativeTo(IEntry root);

    string Parent { get; set; }

    bool IsValid { get; }

    long Timestamp { get; set; }
    /// <summary>
    /// Unlike Timestamp, the server timestamp can only be read through this contract.
    /// </summary>
    long ServerTimestamp { get; }

    /// <summary>
    /// This overload sits beside the inherited object.Equals; what counts as equal is left to
    /// implementers.
    /// </summary>
    bool Equals(IEntry entry);

    #endregion

    // Source control behavior --------------------------------------------------

    #region Public properties

    bool IsCloaked { get; set; }

    #endregion

    #region IEntry implementation

    bool IsSynchronized { get; }
    bool IsLatestVersion { get; }
    bool IsCheckedout { get; }
    /// <summary>
    /// An array, so more than one user can be reported; IsCheckedBy tests a single name.
    /// </summary>
    string[] CheckedBy { get; }

    string Version { get; }
    string Label { get; }
    string Comment { get; }
    string Action { get; }
    bool IsShared { get; }
    bool IsPinned { get; }
    bool IsBinary { get; }
    bool IsDeleted { get; }

    bool IsReceivedFromServer { get; }

    string Username { get; }
    bool IsCheckedBy(string UserName);

    int State { get; }

    #endregion

  }

  #endregion

  #region IListIterator

  [System.Runtime.InteropServices.Guid("BF34E0A1-FE24-456e-A614-DB09C47B14FF")]
  public interface IListIterator {

    /// <summary>
    /// Shaped like IEnumerator but typed to IEntry, which keeps it usable from COM.
    /// </summary>
    IEntry Current { get; }

    bool MoveNext();

    void Reset();

  }

  #endregion

  #region IRepositoryServiceProvider

  [System.Runtime.InteropServices.Guid("B35DFC60-C7AA-36DF-B72B-DD3424C333E2")]
  public interface IRepositoryServiceProvider {

    bool IsConnected { get; }
    void Abort();

    IUser Client { get; }
    int Timeout { get; set; }

  }

  #endregion

  #region ICommandProcessor

  /// <summary>
  /// The commands an IDE's source-control bridge runs; keep this Guid stable for COM callers.
  /// </summary>
  [System.Runtime.InteropServices.Guid("0F3C51E2-6A0B-4C57-9A5E-2F8B7C1D4E90")]
  public interface ICommandProcessor {

    IRepositoryServiceProvider Service { get; }

    void Login(IUser user, int timeout);
    void Logout();

    /// <summary>
    /// Add alone also takes a localhost.FileType.
    /// </summary>
    IListIterator Add(IEntry entry, CommandOptions options, string comments, localhost.FileType type);
    IListIterator Delete(IEntry entry, CommandOptions options, bool permanently);
    IListIterator Get(IEntry entry, CommandOptions options);
    IListIterator CheckIn(IEntry entry, CommandOptions options, string comments);
    IListIterator CheckOut(IEntry entry, CommandOptions options, string comments);
    IListIterator UndoCheckOut(IEntry entry, CommandOptions options);
    /// <summary>
    /// List takes recursive and history flags instead of CommandOptions.
    /// </summary>
    IListIterator List(IEntry entry, bool recursive, bool history);

    bool IsControlled(IEntry entry);
    /// <summary>
    /// Compares by two path strings rather than by an IEntry.
    /// </summary>
    bool IsDifferent(string path, string localpath);

  }

  #endregion

}
