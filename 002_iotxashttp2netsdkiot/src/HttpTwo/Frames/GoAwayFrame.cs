using System;
using iotxashttp2netsdk.iot.HttpTwo.Internal;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class GoAwayFrame : Frame
    {
        public GoAwayFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.GoAway, flags, streamIdentifier, payload)
        {
            // 4字节最后的stream id, 4字节错误码, 其余为调试数据
            LastStreamId = FrameUtil.ReadUInt31(payload, 0);
            ErrorCode = FrameUtil.ReadUInt31(payload, 4);
            AdditionalDebugData = new byte[Math.Max(0, payload.Length - 8)];
            Array.Copy(payload, 8, AdditionalDebugData, 0, AdditionalDebugData.Length);
        }

        public uint LastStreamId { get; }

        public uint ErrorCode { get; }

        public byte[] AdditionalDebugData { get; }
    }
}
