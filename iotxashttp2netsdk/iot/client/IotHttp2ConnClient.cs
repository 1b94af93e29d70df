/*
 * Wraps one Http2Client built for a URL. SendRequest opens the connection and returns it,
 * SendConnStateRequest sends on a given connection with a listener and request id, and
 * Disconnection closes it. Each call blocks until its task finishes.
 */
using System;
using System.Collections.Specialized;
using System.Net.Security;
using System.Net.WebSockets;
using System.Threading.Tasks;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.helper;
using NLog;

namespace iotxashttp2netsdk.iot.client
{
    public class IotHttp2ConnClient
    {

        public Http2Client http2Client { get; set; }
        public string url { get; set; }

        public IotHttp2ConnClient(string url)
        {
            this.url = url;
            this.http2Client = new Http2Client(url);
        }

        /*交互连接*/
        public Http2Connection SendRequest(Uri uri, NameValueCollection headers, byte[] data)
        {
            Task<Http2Client.Http2Response> response = http2Client.Send(uri, System.Net.Http.HttpMethod.Get, headers, data, new ConnectionListener());
            // The response is only awaited; the caller gets the connection object, not this
            // response.
            response.Wait();
            // The connection is read only after the wait, so it holds whatever Send left on the
            // client.
            return http2Client.connection;
        }

        /*状态有限机*/
        public Http2Client.Http2Response SendConnStateRequest(Http2Connection connection, NameValueCollection headers, byte[] data, IConnectionListener listener, String reqId)
        {
            // Result blocks the calling thread, and a failed send comes back as an
            // AggregateException.
            return http2Client.Send(connection, headers, data, listener, reqId).Result;
        }

        /*断开连接*/
        public bool Disconnection()
        {
            // Blocks until Disconnect finishes and returns its result.
            return http2Client.Disconnect().Result;
        }

    }
}
