/*
 * Bundles a received message with the connection it arrived on, for delivery to a callback.
 */
using iotxashttp2netsdk.iot.HttpTwo;

namespace iotxashttp2netsdk.iot.callback
{
    public class Http2ConsumeMessage
    {
        public byte[] Payload { get; set; }
        public string Topic { get; set; }
        public string MessageId { get; set; }
        public int Qos { get; set; }

        public Http2Connection Connection { get; set; }

        public Http2ConsumeMessage()
        {
        }
    }
}
