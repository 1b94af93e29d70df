/*
 * Passes each data frame of a manual-ack stream to MessageClient.OnAckDataRead. It gets the
 * request id that the connection stored under the frame's stream id, so the response reaches the
 * delegate given to DoAck. Its MessageClient is built without a profile and relies only on static
 * state.
 */
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.log;
using iotxashttp2netsdk.iot.message;
using NLog;

namespace iotxashttp2netsdk.iot.listener
{
    /// <summary>
    /// ACK操作Listener监听响应体
    /// </summary>
    public class AckListener : IConnectionListener
    {
        private MessageClient messageClient;
        public Http2Stream http2Stream{ get; set; }
        public Http2Connection http2Connection { get; set; }

        public AckListener()
        {
            messageClient = new MessageClient();
        }

        
        public void OnDataRead(Http2Stream stream, Frame frame, Http2Connection connection)
        {
            messageClient.OnAckDataRead(frame, connection.ReqStreamInfos[frame.StreamIdentifier]);
        }
    }
}
