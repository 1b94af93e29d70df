/*
 * Turns one raw HPACK header block into a name/value collection, using a decoder the caller
 * supplies.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.HPack;
using NLog;

namespace iotxashttp2netsdk.iot.auth.common
{
    public class Http2Decoder
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Decodes one HPACK header block. On error it logs, ends the block and returns no headers.
        /// </summary>
        public NameValueCollection Http2HeaderDecoder(HttpTwo.HPack.Decoder hpackDecoder, byte[] data)
        {
            // NameValueCollection allows repeated names, so a header that appears twice keeps both
            // values under one key.
            NameValueCollection headers = new NameValueCollection();
            try
            {
                using (BinaryReader brDecode = new BinaryReader(new MemoryStream(data)))
                {
                    // Names and values are read as ASCII and the sensitive flag is ignored.
                    hpackDecoder.Decode(brDecode, (name, value, sensitive) => headers.Add(Encoding.ASCII.GetString(name), Encoding.ASCII.GetString(value)));
                    hpackDecoder.EndHeaderBlock();
                }
                
            }
            catch (Exception e)
            {
                 logger.Error("parse header error:{}", e);
                 // The block is closed on the error path too, so the caller's decoder does not
                 // stay inside a half-read block.
                 hpackDecoder.EndHeaderBlock();
                 headers.Clear();
            }

            return headers;
        }

    }
}
