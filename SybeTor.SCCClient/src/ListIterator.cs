/*
 * Presents an ArrayList to the COM client as an IListIterator by passing MoveNext, Reset and
 * Current through to the list's enumerator. Current casts each element to IEntry.
 */
using System.Collections;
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
[ComVisible(false)]
public class ListIterator: IListIterator
{
  private IEnumerator enm;

  internal ListIterator(ArrayList list)
  {
    enm = list.GetEnumerator();
    enm.Reset();
  }

  public IEntry Current
  {
    get {return (IEntry)enm.Current;}
  }

  public bool MoveNext()
  {
    return enm.MoveNext();
  }

  public void Reset()
  {
    enm.Reset();
  }
}
} // End of SybeTor.SCCClient namespace
