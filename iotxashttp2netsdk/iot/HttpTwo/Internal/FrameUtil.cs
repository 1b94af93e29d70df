/*
 * Static helpers for HTTP/2 frame payloads: reading a 31-bit big-endian value, and cutting a
 * payload down to its data once padding and fixed leading fields are removed.
 */
using System;
using System.IO;

namespace iotxashttp2netsdk.iot.HttpTwo.Internal
{
    /// <summary>
    /// 帧负载的辅助方法: 网络字节序整数, 去掉填充
    /// </summary>
    internal static class FrameUtil
    {
        public static uint ReadUInt31(byte[] data, int offset)
        {
            // Masks off the top bit, which is reserved in HTTP/2, so the bytes 80 00 00 05 give 5.
            return (uint)(((data[offset] & 0x7F) << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }

        /// <summary>
        /// 去掉PADDED标志的填充长度字节和末尾的填充, 再跳过skip个字节(优先级, stream id等)
        /// </summary>
        public static byte[] RemovePadding(byte[] payload, byte flags, int skip)
        {
            int start = 0;
            int end = payload.Length;
            if ((flags & Frames.Frame.FLAG_PADDED) != 0)
            {
                start = 1;
                // The first byte is the pad length. For example, 10 bytes with pad length 3 and
                // skip 0 give start 1 and end 7, so bytes 1 to 6 are kept.
                end -= payload.Length > 0 ? payload[0] : 0;
            }
            start += skip;
            // Throws when the pad length plus skip is larger than the payload, and also for an
            // empty PADDED payload (start 1, end 0).
            if (end < start)
            {
                throw new IOException("frame payload too short");
            }
            byte[] result = new byte[end - start];
            Array.Copy(payload, start, result, 0, result.Length);
            return result;
        }
    }
}
