// Stand-in for WSE 2.0's client protocol (Microsoft.Web.Services2 is not served): the project only
// posts plain SOAP through it, so it is the framework's SoapHttpClientProtocol and nothing more.
namespace Microsoft.Web.Services2
{
  public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
  {
  }
}
