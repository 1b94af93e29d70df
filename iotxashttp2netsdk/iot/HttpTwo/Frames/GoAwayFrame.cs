/*
 * Wraps a GOAWAY frame and exposes only the debug data after its fixed eight-byte prefix;
 * RemovePadding is given 0, not the frame's flags.
 */
using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class GoAwayFrame : Frame
    {
        public GoAwayFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.GoAway, flags, streamIdentifier, payload)
        {
            // 跳过4字节最后的stream id和4字节错误码, 其余为调试数据
            AdditionalDebugData = FrameUtil.RemovePadding(payload, 0, 8);
        }

        public byte[] AdditionalDebugData { get; }
    }
}
