/*
 * Wraps a PUSH_PROMISE frame and extracts its header block fragment, dropping the padding and the
 * promised stream id that precedes it.
 */
using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class PushPromiseFrame : Frame, IFrameContainsHeaders
    {
        public PushPromiseFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.PushPromise, flags, streamIdentifier, payload)
        {
            // 去掉填充以及4字节的推送stream id
            HeaderBlockFragment = FrameUtil.RemovePadding(payload, flags, 4);
        }

        public byte[] HeaderBlockFragment { get; }
    }
}
