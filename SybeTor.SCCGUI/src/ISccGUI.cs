/*
 * Declares the dialog operations a source-control client can drive, each given the user,
 * repository service or entry it works on, plus a delegate that carries status messages.
 */
using System.Windows.Forms;

using SybeTor.SCCClient;

namespace SybeTor.SCCGUI
{
  /// <summary>
  /// The fixed GUID gives this interface a stable COM identity.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("E27FFCA7-4B9B-4762-92CA-FFF451D00719")]
  public interface ISccGUI
  {
    bool DoLogin(IUser user);
    /// <summary>
    /// flgNew is passed by reference, so an implementation can read it and hand a changed value
    /// back.
    /// </summary>
    string DoSelectProject(
      IRepositoryServiceProvider Service, 
      ref bool flgNew, 
      string newProjectName,
      string Title);
    bool VisualDiff(string BaseFile, string ComparedFile);
    bool DoHistory(IRepositoryServiceProvider service, IEntry entry);
    void DoProperties(IRepositoryServiceProvider service, IEntry entry);
    bool RunExplorer(IRepositoryServiceProvider service);
    void Settings();
  }
  
  /// <summary>
  /// ComVisible(false) keeps this delegate out of COM exports.
  /// </summary>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  delegate void PrintStatusDelegate(string message);
}
