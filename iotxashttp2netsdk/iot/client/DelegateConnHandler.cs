/*
 * Delegate type that opens an Http2Connection from a URI, headers and body bytes.
 */
using iotxashttp2netsdk.iot.HttpTwo;
using System.Collections.Specialized;

namespace iotxashttp2netsdk.iot.client
{
     public delegate Http2Connection DelegateConnHandler(System.Uri uri, NameValueCollection headers, byte[] data);
}
