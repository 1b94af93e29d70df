/*
 * Holds one received HTTP/2 frame: type, flag byte, stream id and raw payload, with HasFlag
 * testing bits. Create is where the read loop turns a frame header into an object. It picks the
 * subclass that pre-parses the payload for DATA, HEADERS, CONTINUATION, PUSH_PROMISE, SETTINGS and
 * GOAWAY.
 */
namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    /// <summary>
    /// HTTP/2帧: 帧头加负载, 没有专门类的帧类型(PING, WINDOW_UPDATE, RST_STREAM...)直接用它
    /// </summary>
    public class Frame
    {
        public const byte FLAG_END_STREAM = 0x1;
        /// <summary>
        /// Shares bit 0x1 with FLAG_END_STREAM; which meaning applies depends on the frame type, so
        /// HasFlag(FLAG_ACK) only means ack on SETTINGS and PING.
        /// </summary>
        public const byte FLAG_ACK = 0x1;
        public const byte FLAG_END_HEADERS = 0x4;
        public const byte FLAG_PADDED = 0x8;
        public const byte FLAG_PRIORITY = 0x20;

        public Frame(FrameType type, byte flags, uint streamIdentifier, byte[] payload)
        {
            Type = type;
            Flags = flags;
            StreamIdentifier = streamIdentifier;
            Payload = payload;
        }

        public FrameType Type { get; }

        public byte Flags { get; }

        public uint StreamIdentifier { get; }

        public byte[] Payload { get; }

        public bool HasFlag(byte flag)
        {
            return (Flags & flag) != 0;
        }

        /// <summary>
        /// 按帧类型创建对应的帧对象
        /// </summary>
        public static Frame Create(FrameType type, byte flags, uint streamIdentifier, byte[] payload)
        {
            switch (type)
            {
                case FrameType.Data:
                    return new DataFrame(flags, streamIdentifier, payload);
                case FrameType.Headers:
                    return new HeadersFrame(flags, streamIdentifier, payload);
                case FrameType.Continuation:
                    return new ContinuationFrame(flags, streamIdentifier, payload);
                case FrameType.PushPromise:
                    return new PushPromiseFrame(flags, streamIdentifier, payload);
                case FrameType.Settings:
                    return new SettingsFrame(flags, streamIdentifier, payload);
                case FrameType.GoAway:
                    return new GoAwayFrame(flags, streamIdentifier, payload);
                // Every other type, including PING, WINDOW_UPDATE, RST_STREAM and unknown type
                // bytes, falls to this branch as a plain Frame.
                default:
                    return new Frame(type, flags, streamIdentifier, payload);
            }
        }
    }
}
