/*
 * Keeps one Http2Connection per client for the fixed url given at construction, opening it lazily
 * and opening a new one once the old one is closed. The first Send overload is for the connection
 * request and waits for the stream's response headers. The second writes a request on a given
 * connection and returns at once. Both report failure as a faulted task rather than throwing. A
 * static list records every connection opened, so ShutDown can close them all.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;

namespace iotxashttp2netsdk.iot.HttpTwo
{
    /// <summary>
    /// HTTP/2客户端: 构造时只保存url, 第一次Send时建立连接
    /// </summary>
    public class Http2Client
    {
        //所有打开过的连接, ShutDown时关闭
        private static readonly List<Http2Connection> openedConnections = new List<Http2Connection>();

        private readonly Uri url;

        public Http2Client(string url)
        {
            this.url = new Uri(url);
        }

        public Http2Connection connection { get; private set; }

        /// <summary>
        /// 发送连接请求, 响应头交给listener后返回, 此时连接的Status已设置
        /// </summary>
        public Task<Http2Response> Send(Uri uri, HttpMethod method, NameValueCollection headers, byte[] data, IConnectionListener listener = null)
        {
            try
            {
                if (connection == null || connection.IsClosed)
                {
                    // The connection always targets the constructor's url; the uri argument only
                    // supplies the path when headers has no ":path".
                    connection = new Http2Connection(url);
                    lock (openedConnections)
                    {
                        openedConnections.Add(connection);
                    }
                }
                Http2Stream stream = connection.SendRequest(method.Method, headers[":path"] ?? uri.PathAndQuery, headers, data, listener, null);
                stream.WaitForHeaders();
                // The returned Http2Response carries nothing; results arrive through the listener.
                return Task.FromResult(new Http2Response());
            }
            catch (Exception e)
            {
                return Task.FromException<Http2Response>(e);
            }
        }

        /// <summary>
        /// 在已有连接上发送请求, 写完即返回, 响应由listener处理; 写失败时task出错
        /// </summary>
        public Task<Http2Response> Send(Http2Connection connection, NameValueCollection headers, byte[] data, IConnectionListener listener, string reqId)
        {
            try
            {
                // Always sent as GET with the path from headers[":path"]; reqId is recorded
                // against the new stream only when listener is non-null.
                connection.SendRequest(HttpMethod.Get.Method, headers[":path"], headers, data, listener, reqId);
                return Task.FromResult(new Http2Response());
            }
            catch (Exception e)
            {
                return Task.FromException<Http2Response>(e);
            }
        }

        /// <summary>
        /// 关闭本客户端的连接, 关闭后返回true
        /// </summary>
        public Task<bool> Disconnect()
        {
            // A client that never connected has a null connection and still returns true.
            connection?.Close();
            return Task.FromResult(true);
        }

        /// <summary>
        /// 关闭所有打开过的连接
        /// </summary>
        public static void ShutDown()
        {
            lock (openedConnections)
            {
                foreach (Http2Connection opened in openedConnections)
                {
                    opened.Close();
                }
                openedConnections.Clear();
            }
        }

        /// <summary>
        /// 请求已发出的结果; 响应的内容都由listener处理
        /// </summary>
        public class Http2Response
        {
        }
    }
}
