/*
 * Opens one HTTP/2 connection over TCP, wrapped in TLS for https, writes the client preface and an
 * empty SETTINGS frame, and starts a background thread that reads frames until the socket ends.
 * Requests are written whole under writeLock on new odd stream ids, with headers encoded as plain
 * HPACK literals. The read thread answers SETTINGS, PING and DATA with control frames itself, then
 * hands each frame to defaultListener. It clears a stream's registrations in ListenerDict and
 * ReqStreamInfos once the server ends that stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.HttpTwo.Internal;
using NLog;

namespace iotxashttp2netsdk.iot.HttpTwo
{
    /// <summary>
    /// 一个HTTP/2连接: TCP(https时加TLS), 连接前言与SETTINGS, 后台读线程。
    /// 读线程把每一帧(SETTINGS的ACK除外)按顺序交给同一个DefaultConnectionListener, 连接本身不解码header。
    /// </summary>
    public class Http2Connection
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fixed client connection preface that must come before every other byte the client sends.
        /// </summary>
        private static readonly byte[] Preface = Encoding.ASCII.GetBytes("PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n");

        /// <summary>
        /// Default HTTP/2 maximum frame size; outgoing request bodies are cut into DATA frames of
        /// at most this many bytes.
        /// </summary>
        private const int MAX_FRAME_SIZE = 16384;

        private readonly Uri uri;

        private readonly TcpClient tcpClient;

        private readonly Stream stream;

        /// <summary>
        /// Guards every write to stream, so request frames from callers and control frames from the
        /// read thread never interleave bytes.
        /// </summary>
        private readonly object writeLock = new object();

        private readonly DefaultConnectionListener defaultListener = new DefaultConnectionListener();

        private readonly ConcurrentDictionary<uint, Http2Stream> streams = new ConcurrentDictionary<uint, Http2Stream>();

        /// <summary>
        /// Client-initiated streams use odd ids, so this starts at 1 and steps by 2, always under
        /// writeLock.
        /// </summary>
        private uint nextStreamId = 1;

        public string ConnectionId { get; } = Guid.NewGuid().ToString();

        public ConnectionStatus Status { get; set; } = ConnectionStatus.UNAUTHORIZED;

        /// <summary>
        /// stream id对应的listener, 在请求的HEADERS发出前登记
        /// </summary>
        public ConcurrentDictionary<uint, IConnectionListener> ListenerDict { get; } = new ConcurrentDictionary<uint, IConnectionListener>();

        /// <summary>
        /// stream id对应的请求id
        /// </summary>
        public ConcurrentDictionary<uint, string> ReqStreamInfos { get; } = new ConcurrentDictionary<uint, string>();

        public bool IsClosed { get; private set; }

        public Http2Connection(Uri uri)
        {
            this.uri = uri;
            tcpClient = new TcpClient();
            tcpClient.Connect(uri.Host, uri.Port);
            stream = tcpClient.GetStream();
            if (uri.Scheme == Uri.UriSchemeHttps)
            {
                SslStream sslStream = new SslStream(stream);
                sslStream.AuthenticateAsClient(uri.Host);
                stream = sslStream;
            }
            // Preface and SETTINGS are written before the read thread starts, so the preface is
            // always the first thing on the wire.
            lock (writeLock)
            {
                stream.Write(Preface, 0, Preface.Length);
                WriteFrame(FrameType.Settings, 0, 0, new byte[0], 0, 0);
                stream.Flush();
            }
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// 在新的stream上发送请求, 写完即返回; listener为null的请求不登记, 其帧交给ConnectionListener
        /// </summary>
        public Http2Stream SendRequest(string method, string path, NameValueCollection headers, byte[] data, IConnectionListener listener, string reqId)
        {
            byte[] headerBlock = EncodeHeaders(method, path, headers);
            bool hasData = data != null && data.Length > 0;
            lock (writeLock)
            {
                if (IsClosed)
                {
                    throw new IOException("connection closed");
                }
                uint streamId = nextStreamId;
                nextStreamId += 2;
                Http2Stream http2Stream = streams.GetOrAdd(streamId, id => new Http2Stream(id));
                if (listener != null)
                {
                    // Registered before the HEADERS frame is written, so no response for this id
                    // can reach the reader before its listener is in place.
                    ListenerDict[streamId] = listener;
                    ReqStreamInfos[streamId] = reqId;
                }
                // The whole header block goes in one HEADERS frame, hence END_HEADERS; END_STREAM
                // is set here only when there is no body.
                WriteFrame(FrameType.Headers, (byte)(Frame.FLAG_END_HEADERS | (hasData ? 0 : Frame.FLAG_END_STREAM)), streamId, headerBlock, 0, headerBlock.Length);
                // Example: 40000 bytes go out as DATA frames of 16384, 16384 and 7232, and only
                // the last carries END_STREAM.
                for (int offset = 0; hasData && offset < data.Length; offset += MAX_FRAME_SIZE)
                {
                    int count = Math.Min(MAX_FRAME_SIZE, data.Length - offset);
                    WriteFrame(FrameType.Data, offset + count == data.Length ? Frame.FLAG_END_STREAM : (byte)0, streamId, data, offset, count);
                }
                stream.Flush();
                return http2Stream;
            }
        }

        public void Close()
        {
            // Set before the socket closes so the read loop, whose blocked Read then fails, skips
            // its debug log; Close may run again from that loop's finally block.
            IsClosed = true;
            tcpClient.Close();
            foreach (Http2Stream http2Stream in streams.Values)
            {
                http2Stream.Abort();
            }
        }

        /// <summary>
        /// 伪头部在前且各一次, 其余header名为小写; 每个字段都编码为不索引、不用Huffman的字面量
        /// </summary>
        private byte[] EncodeHeaders(string method, string path, NameValueCollection headers)
        {
            MemoryStream block = new MemoryStream();
            WriteHeader(block, ":method", method);
            WriteHeader(block, ":scheme", uri.Scheme);
            WriteHeader(block, ":authority", uri.Authority);
            WriteHeader(block, ":path", path);
            // Pseudo-headers in headers are skipped because the four above come from method, path
            // and uri; a name with several values yields one field per value.
            foreach (string name in headers.AllKeys)
            {
                if (name.StartsWith(":"))
                {
                    continue;
                }
                foreach (string value in headers.GetValues(name))
                {
                    WriteHeader(block, name.ToLowerInvariant(), value);
                }
            }
            return block.ToArray();
        }

        private static void WriteHeader(MemoryStream block, string name, string value)
        {
            // 0x00 is a literal without indexing with a new name (name index 0), the form Decoder
            // reads in its last branch.
            block.WriteByte(0x00);
            WriteString(block, Encoding.UTF8.GetBytes(name));
            WriteString(block, Encoding.UTF8.GetBytes(value));
        }

        private static void WriteString(MemoryStream block, byte[] data)
        {
            //7位前缀的长度整数, H位为0
            int length = data.Length;
            // Example: length 300 is at least 127, so 0x7F is written, then 173 (300 - 127) as
            // 0xAD, its low seven bits 45 plus the continuation bit, and finally 1, since 45 + 1 *
            // 128 = 173.
            if (length < 0x7F)
            {
                block.WriteByte((byte)length);
            }
            else
            {
                block.WriteByte(0x7F);
                for (length -= 0x7F; length >= 0x80; length >>= 7)
                {
                    block.WriteByte((byte)((length & 0x7F) | 0x80));
                }
                block.WriteByte((byte)length);
            }
            block.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Writes the 9-byte frame header (24-bit length, type, flags, 32-bit stream id) and then
        /// the payload slice; it neither locks nor flushes, so callers must hold writeLock.
        /// </summary>
        private void WriteFrame(FrameType type, byte flags, uint streamId, byte[] payload, int offset, int count)
        {
            byte[] header =
            {
                (byte)(count >> 16), (byte)(count >> 8), (byte)count, (byte)type, flags,
                (byte)(streamId >> 24), (byte)(streamId >> 16), (byte)(streamId >> 8), (byte)streamId
            };
            stream.Write(header, 0, header.Length);
            stream.Write(payload, offset, count);
        }

        /// <summary>
        /// Used by the read thread for its replies; takes writeLock itself and flushes at once.
        /// </summary>
        private void WriteControlFrame(FrameType type, byte flags, uint streamId, byte[] payload)
        {
            lock (writeLock)
            {
                WriteFrame(type, flags, streamId, payload, 0, payload.Length);
                stream.Flush();
            }
        }

        private void ReadLoop()
        {
            try
            {
                byte[] header = new byte[9];
                while (ReadFully(header))
                {
                    // Payload length comes from the first three header bytes; a truncated payload
                    // ends the loop like end of stream.
                    byte[] payload = new byte[(header[0] << 16) | (header[1] << 8) | header[2]];
                    if (!ReadFully(payload))
                    {
                        break;
                    }
                    OnFrame(Frame.Create((FrameType)header[3], header[4], FrameUtil.ReadUInt31(header, 5), payload));
                }
            }
            catch (Exception e)
            {
                // Errors after Close are the expected result of closing the socket, so only
                // failures on an open connection are logged.
                if (!IsClosed)
                {
                    logger.Debug("http2 read loop ended: {0}", e.Message);
                }
            }
            finally
            {
                Close();
            }
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                // A read of zero means the peer closed; a partly filled buffer is discarded.
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void OnFrame(Frame frame)
        {
            if (frame.Type == FrameType.Settings)
            {
                if (frame.HasFlag(Frame.FLAG_ACK))
                {
                    // An ack answers our own SETTINGS and goes no further, not even to the
                    // listener.
                    return;
                }
                // Any other SETTINGS frame gets an empty ack and is still passed to the listener
                // below.
                WriteControlFrame(FrameType.Settings, Frame.FLAG_ACK, 0, new byte[0]);
            }
            else if (frame.Type == FrameType.Ping && !frame.HasFlag(Frame.FLAG_ACK))
            {
                // The ack echoes the received payload unchanged.
                WriteControlFrame(FrameType.Ping, Frame.FLAG_ACK, 0, frame.Payload);
            }
            else if (frame.Type == FrameType.Data && frame.Payload.Length > 0)
            {
                //归还流量窗口, 否则服务端在64 KiB后停止发送
                byte[] increment = { (byte)(frame.Payload.Length >> 24), (byte)(frame.Payload.Length >> 16), (byte)(frame.Payload.Length >> 8), (byte)frame.Payload.Length };
                // Example: a 1000-byte DATA frame yields a WINDOW_UPDATE of 1000 on stream 0 and,
                // unless it ends its stream, another on its own stream; padding is counted in the
                // increment.
                WriteControlFrame(FrameType.WindowUpdate, 0, 0, increment);
                if (!frame.HasFlag(Frame.FLAG_END_STREAM))
                {
                    WriteControlFrame(FrameType.WindowUpdate, 0, frame.StreamIdentifier, increment);
                }
            }

            // Creates an entry for ids never requested, such as server-initiated streams, so every
            // frame has a stream to report to.
            Http2Stream http2Stream = streams.GetOrAdd(frame.StreamIdentifier, id => new Http2Stream(id));
            try
            {
                defaultListener.OnDataRead(http2Stream, frame, this);
            }
            catch (Exception e)
            {
                // Listener failures are logged and do not stop the read loop.
                logger.Error(e, "handle frame error");
            }
            if ((frame.Type == FrameType.Headers || frame.Type == FrameType.Continuation) && frame.HasFlag(Frame.FLAG_END_HEADERS))
            {
                // Signalled only after the listener has run on the frame that ends the header
                // block.
                http2Stream.OnHeadersHandled();
            }
            // Cleanup comes after the listener so it can still look up the stream's listener and
            // request id on the final frame.
            if ((frame.Type == FrameType.Data || frame.Type == FrameType.Headers) && frame.HasFlag(Frame.FLAG_END_STREAM))
            {
                //服务端结束了该stream, 移除它的登记
                streams.TryRemove(frame.StreamIdentifier, out _);
                ListenerDict.TryRemove(frame.StreamIdentifier, out _);
                ReqStreamInfos.TryRemove(frame.StreamIdentifier, out _);
            }
        }
    }
}
