/*
 * Wraps a HEADERS frame and extracts its header block fragment, which together with any following
 * CONTINUATION fragments forms one HPACK header block.
 */
using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class HeadersFrame : Frame, IFrameContainsHeaders
    {
        public HeadersFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.Headers, flags, streamIdentifier, payload)
        {
            // 去掉填充, 以及PRIORITY标志带的5字节优先级
            HeaderBlockFragment = FrameUtil.RemovePadding(payload, flags, HasFlag(FLAG_PRIORITY) ? 5 : 0);
        }

        public byte[] HeaderBlockFragment { get; }
    }
}
