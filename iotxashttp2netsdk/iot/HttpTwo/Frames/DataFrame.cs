/*
 * Wraps a DATA frame and keeps, besides the raw Payload, the data left after RemovePadding applies
 * the frame's own flags.
 */
using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class DataFrame : Frame
    {
        public DataFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.Data, flags, streamIdentifier, payload)
        {
            Data = FrameUtil.RemovePadding(payload, flags, 0);
        }

        /// <summary>
        /// 去掉填充后的数据
        /// </summary>
        public byte[] Data { get; }
    }
}
