/*
 * Declares the signature for a request-sending callback.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Specialized;
using System.Net.Sockets;

namespace iotxashttp2netsdk.iot.client
{
    public class IotHttp2ClientDelegate
    {

        public delegate void SendRequestHandler(Uri uri, NameValueCollection headers, byte[] data);

    }
}
