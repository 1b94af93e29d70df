using System.Collections.Specialized;

namespace iotxashttp2netsdk.iot.client 
{
     /// <summary>
     /// Returns the response type of the project's own HttpTwo client.
     /// </summary>
     public delegate iotxashttp2netsdk.iot.HttpTwo.Http2Client.Http2Response DelegateHandler(System.Uri uri, NameValueCollection headers, byte[] data);
}
