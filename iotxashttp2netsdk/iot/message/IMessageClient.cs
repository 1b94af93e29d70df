/*
 * Contract for a message client that connects with a callback, disconnects, reports whether it is
 * connected, sets per-topic listeners, subscribes and unsubscribes topics, publishes messages and
 * acknowledges received ones. Subscribe, unsubscribe, publish and acknowledge report their outcome
 * through matching delegates rather than return values.
 */
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.HttpTwo;

namespace iotxashttp2netsdk.iot.message
{
    public interface IMessageClient
    {
        void DoConnection(iotxashttp2netsdk.iot.callback.IHttp2MessageCallback callback);

        bool DoDisconnection();

        bool IsConnection();
       
        void SetMessageListener(string topic, iotxashttp2netsdk.iot.callback.IHttp2MessageCallback messageCallback);

        void DoSubscribe(string topic, SubscribeDelegate subscribeDelegate);
        void DoSubscribe(string topic, iotxashttp2netsdk.iot.callback.IHttp2MessageCallback callback, SubscribeDelegate subscribeDelegate);
        

        void DoUnSubscribe(string topic, UnSubscribeDelegate unSubscribeDelegate);

        void DoPublish(string topic, Message message, PublishDelegate publishDelegate);

        void DoAck(Http2Connection connection, string topic, string messageId, AckDelegate ackDelegate);
    }
}
