using System.Collections.Specialized;

namespace iotxashttp2netsdk.iot.client 
{
     /// <summary>
     /// This returns the global HttpTwo response type, distinct from the project's own HttpTwo
     /// namespace.
     /// </summary>
     public delegate global::HttpTwo.Http2Client.Http2Response DelegateHandler(System.Uri uri, NameValueCollection headers, byte[] data);
}
