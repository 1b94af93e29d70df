/*
 * Callback through which the connection's read thread hands over each received frame, together
 * with its stream.
 */
using iotxashttp2netsdk.iot.HttpTwo.Frames;

namespace iotxashttp2netsdk.iot.HttpTwo
{
    /// <summary>
    /// 接收连接读线程交出的帧
    /// </summary>
    public interface IConnectionListener
    {
        void OnDataRead(Http2Stream stream, Frame frame, Http2Connection connection);
    }
}
