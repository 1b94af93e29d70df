/*
 * Sends HTTP/2 requests through one client bound to a base URL and blocks until each reply
 * arrives.
 */
using System;
using System.Collections.Specialized;
using System.Net.Security;
using System.Net.WebSockets;
using System.Threading.Tasks;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using NLog;

namespace iotxashttp2netsdk.iot.client
{
    public class IotHttp2Client
    {
        private Http2Client http2Client;

        public IotHttp2Client(string url)
        {
            this.http2Client = new Http2Client(url);
        }

        public Http2Client.Http2Response SendRequest(Uri uri, NameValueCollection headers, byte[] data)
        {
            // The method is always GET, whatever the data. Reading Result blocks the calling
            // thread, and a failed send surfaces as an AggregateException.
            return http2Client.Send(uri, System.Net.Http.HttpMethod.Get, headers, data).Result;
        }
    }
}
