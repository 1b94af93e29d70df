/*
 * Decodes HPACK header blocks into name/value byte arrays passed to a callback. Decode reads one
 * representation at a time and resolves indexes against the 61-entry static table and the dynamic
 * table. It reads literal strings, Huffman-decoded when flagged, and grows or shrinks the dynamic
 * table, whose size counts a 32-byte overhead per entry. Emit enforces a per-block size cap, so
 * the caller must call EndHeaderBlock between blocks to reset that count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace iotxashttp2netsdk.iot.HttpTwo.HPack
{
    /// <summary>
    /// HPACK头块解码器 (RFC 7541): 静态表, 动态表及其淘汰, 表大小更新, Huffman字符串。
    /// 动态表跨头块保存, 所以一个连接上的头块必须按到达顺序交给同一个解码器。
    /// </summary>
    public class Decoder
    {
        /// <summary>
        /// Name/value pairs flattened into one array, so static index i lives at positions 2(i-1)
        /// and 2(i-1)+1; an empty string is an entry with no value.
        /// </summary>
        private static readonly string[] StaticTable =
        {
            ":authority", "", ":method", "GET", ":method", "POST", ":path", "/", ":path", "/index.html",
            ":scheme", "http", ":scheme", "https", ":status", "200", ":status", "204", ":status", "206",
            ":status", "304", ":status", "400", ":status", "404", ":status", "500", "accept-charset", "",
            "accept-encoding", "gzip, deflate", "accept-language", "", "accept-ranges", "", "accept", "",
            "access-control-allow-origin", "", "age", "", "allow", "", "authorization", "", "cache-control", "",
            "content-disposition", "", "content-encoding", "", "content-language", "", "content-length", "",
            "content-location", "", "content-range", "", "content-type", "", "cookie", "", "date", "", "etag", "",
            "expect", "", "expires", "", "from", "", "host", "", "if-match", "", "if-modified-since", "",
            "if-none-match", "", "if-range", "", "if-unmodified-since", "", "last-modified", "", "link", "",
            "location", "", "max-forwards", "", "proxy-authenticate", "", "proxy-authorization", "", "range", "",
            "referer", "", "refresh", "", "retry-after", "", "server", "", "set-cookie", "",
            "strict-transport-security", "", "transfer-encoding", "", "user-agent", "", "vary", "", "via", "",
            "www-authenticate", ""
        };

        private const int ENTRY_OVERHEAD = 32;

        private readonly int maxHeaderSize;

        private readonly int maxHeaderTableSize;

        //动态表, 最新的条目在最前
        private readonly List<KeyValuePair<byte[], byte[]>> dynamicTable = new List<KeyValuePair<byte[], byte[]>>();

        /// <summary>
        /// Sum of name length + value length + ENTRY_OVERHEAD over dynamicTable, kept in step by
        /// AddEntry and Evict.
        /// </summary>
        private int dynamicTableSize;

        /// <summary>
        /// Current limit, starting at maxHeaderTableSize and changed by size updates, which may not
        /// exceed that value.
        /// </summary>
        private int maxDynamicTableSize;

        //当前头块已解码的大小
        private int headerSize;

        /// <param name="maxHeaderSize">一个头块最多交出的字节数, 超出的头被丢弃</param>
        /// <param name="maxHeaderTableSize">动态表大小更新所允许的上限</param>
        public Decoder(int maxHeaderSize, int maxHeaderTableSize)
        {
            this.maxHeaderSize = maxHeaderSize;
            this.maxHeaderTableSize = maxHeaderTableSize;
            maxDynamicTableSize = maxHeaderTableSize;
        }

        /// <summary>
        /// 解码reader中余下的全部字节, 每个头交给headerListener(name, value, sensitive)
        /// </summary>
        public void Decode(BinaryReader reader, Action<byte[], byte[], bool> headerListener)
        {
            Stream input = reader.BaseStream;
            // Consumes the stream to its end, so it must hold only header block bytes; a
            // representation cut off partway throws from ReadByte or ReadString.
            while (input.Position < input.Length)
            {
                byte b = reader.ReadByte();
                if ((b & 0x80) != 0)
                {
                    //索引的头
                    KeyValuePair<byte[], byte[]> entry = GetEntry(ReadInteger(reader, b, 7));
                    Emit(headerListener, entry.Key, entry.Value, false);
                }
                else if ((b & 0x40) != 0)
                {
                    //带增量索引的字面量
                    byte[] name = ReadName(reader, b, 6);
                    byte[] value = ReadString(reader);
                    // Added before it is emitted, so later indexes in the same block can refer to
                    // it; an entry larger than the whole limit is evicted again at once.
                    AddEntry(name, value);
                    Emit(headerListener, name, value, false);
                }
                else if ((b & 0x20) != 0)
                {
                    //动态表大小更新
                    int size = ReadInteger(reader, b, 5);
                    if (size > maxHeaderTableSize)
                    {
                        throw new IOException("dynamic table size update over the limit: " + size);
                    }
                    maxDynamicTableSize = size;
                    // Lowering the limit evicts the oldest entries immediately; a size of 0
                    // empties the table.
                    Evict();
                }
                else
                {
                    //不索引(0000)或永不索引(0001)的字面量
                    bool sensitive = (b & 0x10) != 0;
                    byte[] name = ReadName(reader, b, 4);
                    byte[] value = ReadString(reader);
                    Emit(headerListener, name, value, sensitive);
                }
            }
        }

        /// <summary>
        /// 结束一个头块, 重新计算头块大小
        /// </summary>
        public void EndHeaderBlock()
        {
            headerSize = 0;
        }

        private void Emit(Action<byte[], byte[], bool> headerListener, byte[] name, byte[] value, bool sensitive)
        {
            // The running total keeps growing past the cap, so once one header overflows, every
            // later header in the block is dropped as well until EndHeaderBlock.
            headerSize += name.Length + value.Length;
            if (headerSize <= maxHeaderSize)
            {
                headerListener(name, value, sensitive);
            }
        }

        /// <summary>
        /// Example with a 5-bit prefix: low bits 11111 give 31, the full mask, so bytes 0x9A and
        /// 0x0A follow and add 26 and 10 &lt;&lt; 7, giving 31 + 26 + 1280 = 1337; a value below
        /// the mask ends at the first byte.
        /// </summary>
        private static int ReadInteger(BinaryReader reader, byte first, int prefixBits)
        {
            int mask = (1 << prefixBits) - 1;
            int value = first & mask;
            if (value < mask)
            {
                return value;
            }
            int shift = 0;
            byte next;
            do
            {
                // Allows continuation shifts of 0 through 28, at most five extra bytes, before
                // throwing.
                if (shift > 28)
                {
                    throw new IOException("hpack integer overflow");
                }
                next = reader.ReadByte();
                value += (next & 0x7F) << shift;
                shift += 7;
            } while ((next & 0x80) != 0);
            return value;
        }

        private byte[] ReadName(BinaryReader reader, byte first, int prefixBits)
        {
            int index = ReadInteger(reader, first, prefixBits);
            // Index 0 means the name follows as a literal string; otherwise only the name of the
            // indexed entry is used.
            return index == 0 ? ReadString(reader) : GetEntry(index).Key;
        }

        private static byte[] ReadString(BinaryReader reader)
        {
            byte first = reader.ReadByte();
            int length = ReadInteger(reader, first, 7);
            byte[] data = reader.ReadBytes(length);
            if (data.Length != length)
            {
                throw new EndOfStreamException("hpack string truncated");
            }
            // The length counts encoded bytes, so a Huffman string is read whole before decoding;
            // first byte 0x85 means five Huffman-coded bytes.
            return (first & 0x80) != 0 ? Huffman.Decode(data) : data;
        }

        private KeyValuePair<byte[], byte[]> GetEntry(int index)
        {
            // Indexes 1..61 hit the static table and 62 onward the dynamic table, newest first, so
            // 62 is dynamicTable[0]; 0 or anything past the end throws.
            int staticCount = StaticTable.Length / 2;
            if (index >= 1 && index <= staticCount)
            {
                return new KeyValuePair<byte[], byte[]>(Encoding.ASCII.GetBytes(StaticTable[(index - 1) * 2]), Encoding.ASCII.GetBytes(StaticTable[(index - 1) * 2 + 1]));
            }
            if (index > staticCount && index - staticCount <= dynamicTable.Count)
            {
                return dynamicTable[index - staticCount - 1];
            }
            throw new IOException("invalid hpack index: " + index);
        }

        private void AddEntry(byte[] name, byte[] value)
        {
            dynamicTable.Insert(0, new KeyValuePair<byte[], byte[]>(name, value));
            dynamicTableSize += name.Length + value.Length + ENTRY_OVERHEAD;
            Evict();
        }

        private void Evict()
        {
            // Removes from the end of the list, which holds the oldest entry, until the size fits
            // the current limit.
            while (dynamicTableSize > maxDynamicTableSize && dynamicTable.Count > 0)
            {
                KeyValuePair<byte[], byte[]> last = dynamicTable[dynamicTable.Count - 1];
                dynamicTableSize -= last.Key.Length + last.Value.Length + ENTRY_OVERHEAD;
                dynamicTable.RemoveAt(dynamicTable.Count - 1);
            }
        }
    }
}
