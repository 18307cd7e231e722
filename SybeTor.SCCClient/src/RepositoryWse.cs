/*
 * A client proxy for the source-control SOAP service. Each method sends one document-style call
 * named after it through Invoke and unpacks the reply array. OpenList and OpenHistory return an
 * int, while Fetch takes only a count and returns RepositoryItem arrays. Methods that carry file
 * content pass it as a byte array. Those that hand a file back also return a long timestamp
 * through an out parameter.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SybeTor.SCCClient.localhost
{
  /// <summary>
  /// An item of a listing or of a history, as the web service sends it.
  /// </summary>
  [XmlTypeAttribute(Namespace="http://sccbridge.example/SCCBridge")]
  public class RepositoryItem
  {
    public string Path;
    public bool IsFile;
    public string Version;
    public string Label;
    public string Comment;
    public string Action;
    /// <summary>
    /// Users that have the file checked out, separated by commas.
    /// </summary>
    public string CheckedBy;
    public bool IsShared;
    public bool IsPinned;
    public bool IsBinary;
    public bool IsDeleted;
    public long Timestamp;
    public string User;
  }

  /// <summary>
  /// Proxy of the SCC web service.
  /// </summary>
  [WebServiceBindingAttribute(Name="RepositorySoap", Namespace=RepositoryWse.Namespace)]
  public class RepositoryWse : Microsoft.Web.Services2.WebServicesClientProtocol
  {
    /// <summary>
    /// This is the SOAP action prefix and the request and response namespace of every method.
    /// RepositoryItem repeats the same literal in its XmlType attribute instead of using this
    /// constant, so a change here does not reach that class.
    /// </summary>
    public const string Namespace = "http://sccbridge.example/SCCBridge";

    [SoapDocumentMethod(Namespace + "/Login", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Login(string name, string password, string database)
    {
      // Nothing is returned. A failure shows up only as an exception from Invoke, which is a
      // SoapException for a SOAP fault.
      Invoke("Login", new object[] {name, password, database});
    }

    [SoapDocumentMethod(Namespace + "/Logout", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Logout()
    {
      Invoke("Logout", new object[0]);
    }

    [SoapDocumentMethod(Namespace + "/OpenList", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public int OpenList(string path, string version, bool recursive, FilterOptions filter)
    {
      // Invoke returns the reply values as an object array. The return value is element 0, cast
      // here to int.
      return (int)Invoke("OpenList", new object[] {path, version, recursive, filter})[0];
    }

    [SoapDocumentMethod(Namespace + "/OpenHistory", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public int OpenHistory(string path, bool recursive, long from, long to)
    {
      // The from and to bounds are sent as given; this proxy does not check them.
      return (int)Invoke("OpenHistory", new object[] {path, recursive, from, to})[0];
    }

    [SoapDocumentMethod(Namespace + "/Fetch", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public RepositoryItem[] Fetch(int count)
    {
      // The XML serializer fills this array from the reply, matching elements by RepositoryItem's
      // XmlType namespace.
      return (RepositoryItem[])Invoke("Fetch", new object[] {count})[0];
    }

    [SoapDocumentMethod(Namespace + "/IsControlled", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public bool IsControlled(string path)
    {
      return (bool)Invoke("IsControlled", new object[] {path})[0];
    }

    [SoapDocumentMethod(Namespace + "/CreateProject", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void CreateProject(string path, string comment)
    {
      Invoke("CreateProject", new object[] {path, comment});
    }

    [SoapDocumentMethod(Namespace + "/Add", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public long Add(string path, byte[] content, string comment, FileType type)
    {
      // The whole file travels in one message, and XmlSerializer encodes byte[] as base64.
      return (long)Invoke("Add", new object[] {path, content, comment, type})[0];
    }

    /// <summary>
    /// A version (a number or a label) of a file; the latest when version is null.
    /// </summary>
    [SoapDocumentMethod(Namespace + "/Get", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public byte[] Get(string path, string version, out long timestamp)
    {
      // The content is the return value in element 0 and the out timestamp is element 1. If the
      // reply had another shape, either cast would throw InvalidCastException.
      object[] results = Invoke("Get", new object[] {path, version});
      timestamp = (long)results[1];
      return (byte[])results[0];
    }

    [SoapDocumentMethod(Namespace + "/CheckOut", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public byte[] CheckOut(string path, string comment, out long timestamp)
    {
      // This has the same reply shape as Get: content first, then the timestamp.
      object[] results = Invoke("CheckOut", new object[] {path, comment});
      timestamp = (long)results[1];
      return (byte[])results[0];
    }

    [SoapDocumentMethod(Namespace + "/CheckIn", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public long CheckIn(string path, byte[] content, string comment)
    {
      return (long)Invoke("CheckIn", new object[] {path, content, comment})[0];
    }

    [SoapDocumentMethod(Namespace + "/UndoCheckOut", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public byte[] UndoCheckOut(string path, out long timestamp)
    {
      object[] results = Invoke("UndoCheckOut", new object[] {path});
      // The restored content and its timestamp come back in the same two-element shape as Get.
      timestamp = (long)results[1];
      return (byte[])results[0];
    }

    [SoapDocumentMethod(Namespace + "/Delete", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Delete(string path, bool permanently)
    {
      // Only the repository item is affected. Removing a local copy is not part of this call.
      Invoke("Delete", new object[] {path, permanently});
    }

    [SoapDocumentMethod(Namespace + "/Recover", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Recover(string path)
    {
      Invoke("Recover", new object[] {path});
    }

    /// <summary>
    /// Moves an item into an existing project, or to a new path.
    /// </summary>
    [SoapDocumentMethod(Namespace + "/Move", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Move(string path, string target)
    {
      Invoke("Move", new object[] {path, target});
    }

    /// <summary>
    /// Shares an item into toProject, or into project when toProject is empty.
    /// </summary>
    [SoapDocumentMethod(Namespace + "/Share", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Share(string project, string path, string toProject)
    {
      // The arguments map to the service parameters by position, so project, path, toProject must
      // keep this order.
      Invoke("Share", new object[] {project, path, toProject});
    }

    [SoapDocumentMethod(Namespace + "/Branch", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Branch(string path, string comment)
    {
      Invoke("Branch", new object[] {path, comment});
    }

    [SoapDocumentMethod(Namespace + "/CreateLabel", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void CreateLabel(string path, string label)
    {
      Invoke("CreateLabel", new object[] {path, label});
    }

    [SoapDocumentMethod(Namespace + "/Pin", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Pin(string path, string version)
    {
      // The version to pin to is sent as a string; Unpin takes only the path.
      Invoke("Pin", new object[] {path, version});
    }

    [SoapDocumentMethod(Namespace + "/Unpin", RequestNamespace=Namespace, ResponseNamespace=Namespace)]
    public void Unpin(string path)
    {
      Invoke("Unpin", new object[] {path});
    }
  }
}
