/*
 * Decodes three consecutive header blocks with one shared Decoder, once with literal strings and
 * once with Huffman-coded strings. Each result, flattened to ordered name/value pairs, is compared
 * with its expected list. Keeping a single decoder across the three blocks is what the
 * dynamic-table test depends on, so a fresh decoder per block would not reproduce the expected
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.HttpTwo.HPack;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The header blocks of RFC 7541 Appendix C.3 and C.4, through Http2Decoder as MessageClient calls it.
    /// </summary>
    public class HPackDecoderTests
    {
        /// <summary>
        /// One expected list per block, in block order, written as name, value, name, value,
        /// matching how DecodeAll flattens the decoded collection.
        /// </summary>
        private static readonly string[][] Expected =
        {
            new[] { ":method", "GET", ":scheme", "http", ":path", "/", ":authority", "www.example.com" },
            new[] { ":method", "GET", ":scheme", "http", ":path", "/", ":authority", "www.example.com", "cache-control", "no-cache" },
            new[] { ":method", "GET", ":scheme", "https", ":path", "/index.html", ":authority", "www.example.com", "custom-key", "custom-value" }
        };

        [Fact]
        public void KeepsTheDynamicTableAcrossRequests()
        {
            DecodeAll("828684410f7777772e6578616d706c652e636f6d",
                      "828684be58086e6f2d6361636865",
                      "828785bf400a637573746f6d2d6b65790c637573746f6d2d76616c7565");
        }

        [Fact]
        public void DecodesHuffmanStrings()
        {
            DecodeAll("828684418cf1e3c2e5f23a6ba0ab90f4ff",
                      "828684be5886a8eb10649cbf",
                      "828785bf408825a849e95ba97d7f8925a849e95bb8e8b4bf");
        }

        private static void DecodeAll(params string[] blocks)
        {
            // A single Decoder serves every block so that its table state carries from one block
            // to the next, while a fresh Http2Decoder is made for each block.
            Decoder decoder = new Decoder(8192, 4096);
            for (int i = 0; i < blocks.Length; i++)
            {
                NameValueCollection headers = new Http2Decoder().Http2HeaderDecoder(decoder, Hex(blocks[i]));
                // AllKeys keeps insertion order, so the comparison checks order as well as
                // content; a repeated name would come back as one comma-joined value from
                // NameValueCollection.
                List<string> actual = headers.AllKeys.SelectMany(k => new[] { k, headers[k] }).ToList();
                Assert.Equal(Expected[i], actual);
            }
        }

        private static byte[] Hex(string hex)
        {
            // Two hex digits per byte; an odd trailing digit is dropped because Length / 2
            // truncates.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
