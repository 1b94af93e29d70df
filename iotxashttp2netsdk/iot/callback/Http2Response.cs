/*
 * Pairs a response code and body with an optional parsed message.
 */
using iotxashttp2netsdk.iot.auth.common;

namespace iotxashttp2netsdk.iot.callback
{
    public class Http2Response
    {
        public string Code { get; set; }
        public byte[] Body { get; set; }
        public Message Message { get; set; }
        public Http2Response()
        {
        }
    }
}
