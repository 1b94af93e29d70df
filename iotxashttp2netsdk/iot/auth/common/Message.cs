/*
 * Carries one message's topic, id, QoS and payload, and decides from the QoS level whether the
 * message must be acknowledged.
 */
using iotxashttp2netsdk.iot.helper;

namespace iotxashttp2netsdk.iot.auth.common
{
    public class Message
    {
        private const int QOS0 = 0;

        private const int QOS1 = 1;

        private const int QOS2 = 2;

        public byte[] Payload { get; set; }
        public string MessageId { get; set; }
        public int Qos { get; set; }
        public string Topic { get; set; }

        /// <summary>
        /// True for any QoS above zero, so both 1 and 2 need an acknowledgement and 0 does not.
        /// </summary>
        public static bool NeedAck(int qos)
        {
            return qos > 0;
        }
    }
}
