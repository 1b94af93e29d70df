/*
 * Handles frames for the connection request and for streams without their own listener by passing
 * each frame to a new MessageClient's OnDataRead.
 */
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.message;

namespace iotxashttp2netsdk.iot.HttpTwo
{
    /// <summary>
    /// 连接请求, 以及没有自己listener的stream(推送的消息, 自动ack)的Listener
    /// </summary>
    public class ConnectionListener : IConnectionListener
    {
        public void OnDataRead(Http2Stream stream, Frame frame, Http2Connection connection)
        {
            new MessageClient().OnDataRead(frame, connection);
        }
    }
}
