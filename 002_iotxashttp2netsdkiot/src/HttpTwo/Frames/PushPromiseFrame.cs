using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class PushPromiseFrame : Frame, IFrameContainsHeaders
    {
        public PushPromiseFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.PushPromise, flags, streamIdentifier, payload)
        {
            // 去掉填充以及4字节的推送stream id
            int start = HasFlag(FLAG_PADDED) ? 1 : 0;
            PromisedStreamIdentifier = FrameUtil.ReadUInt31(payload, start);
            HeaderBlockFragment = FrameUtil.RemovePadding(payload, flags, 4);
        }

        public uint PromisedStreamIdentifier { get; }

        public byte[] HeaderBlockFragment { get; }
    }
}
