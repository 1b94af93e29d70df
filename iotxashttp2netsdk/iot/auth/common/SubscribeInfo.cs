/*
 * Pairs a topic with the callback that should get the messages arriving on it.
 */
using iotxashttp2netsdk.iot.callback;

namespace iotxashttp2netsdk.iot.auth.common
{
    public class SubscribeInfo
    {
        public string topic { get; set; }

        public IHttp2MessageCallback http2MessageCallback { get; set; }

        public SubscribeInfo()
        {
        }

        public SubscribeInfo(string topic, IHttp2MessageCallback http2MessageCallback)
        {
            this.topic = topic;
            this.http2MessageCallback = http2MessageCallback;
        }
    }
}
