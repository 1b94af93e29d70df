/*
 * Holds one HTTP/2 stream's identifier and a one-shot signal that a caller blocks on until the
 * response headers reach the listener. OnHeadersHandled completes the signal and Abort fails it;
 * whichever runs first wins, and later calls do nothing.
 */
using System.IO;
using System.Threading.Tasks;

namespace iotxashttp2netsdk.iot.HttpTwo
{
    public class Http2Stream
    {
        //响应头已交给listener
        private readonly TaskCompletionSource<bool> headersHandled = new TaskCompletionSource<bool>();

        public Http2Stream(uint streamIdentifer)
        {
            StreamIdentifer = streamIdentifer;
        }

        public uint StreamIdentifer { get; }

        internal void OnHeadersHandled()
        {
            headersHandled.TrySetResult(true);
        }

        internal void Abort()
        {
            headersHandled.TrySetException(new IOException("connection closed before the response headers"));
        }

        /// <summary>
        /// 等到响应头交给listener, 连接先关闭则抛出IOException
        /// </summary>
        internal void WaitForHeaders()
        {
            // Blocks the calling thread, and an Abort surfaces as the IOException itself rather
            // than wrapped in an AggregateException.
            headersHandled.Task.GetAwaiter().GetResult();
        }
    }
}
