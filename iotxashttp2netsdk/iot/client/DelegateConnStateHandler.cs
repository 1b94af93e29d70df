/*
 * Delegate type that sends headers and body over an existing connection, given a listener and
 * request ID.
 */
using iotxashttp2netsdk.iot.HttpTwo;
using System.Collections.Specialized;

namespace iotxashttp2netsdk.iot.client
{
    public delegate iotxashttp2netsdk.iot.HttpTwo.Http2Client.Http2Response DelegateConnStateHandler(Http2Connection connection, NameValueCollection headers, byte[] data,IConnectionListener listener,string reqId);
}
