/*
 * Parses a SETTINGS payload into id-to-value pairs read as six-byte big-endian entries; an empty
 * payload, as on an ack, gives an empty dictionary.
 */
using System.Collections.Generic;

namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class SettingsFrame : Frame
    {
        /// <summary>
        /// 设置项, 以设置id作为char: 服务端的0x63即'c'
        /// </summary>
        public Dictionary<char, long> settings = new Dictionary<char, long>();

        public SettingsFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.Settings, flags, streamIdentifier, payload)
        {
            // 每项6字节: 2字节id, 4字节值
            for (int i = 0; i + 6 <= payload.Length; i += 6)
            {
                // Example: bytes 00 03 00 00 00 64 give id (char)3 with value 100; a trailing
                // chunk shorter than six bytes is skipped by the loop bound.
                char id = (char)((payload[i] << 8) | payload[i + 1]);
                settings[id] = ((long)payload[i + 2] << 24) | ((long)payload[i + 3] << 16) | ((long)payload[i + 4] << 8) | payload[i + 5];
            }
        }
    }
}
