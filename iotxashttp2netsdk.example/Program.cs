/*
 * Runs one device session from five command-line arguments: it fills a Profile, connects a
 * MessageClient with itself as the push callback, subscribes to the device's /user/get topic,
 * publishes the given text to that same topic, acks the pushed copy by hand, unsubscribes and
 * disconnects. Every result callback and Consume signal one shared AutoResetEvent, and Main
 * follows each call with a WaitOne capped at five seconds, so the steps run in order but move on
 * if nothing answers.
 */
using System;
using System.Text;
using System.Threading;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.callback;
using iotxashttp2netsdk.iot.message;

namespace iotxashttp2netsdk.example
{
    /// <summary>
    /// 示例: 以设备登录, 订阅topic, 发布命令行给出的消息, 打印收到的内容, ack, 取消订阅, 断开
    /// 用法: example.exe url productKey deviceName deviceSecret message
    /// </summary>
    class Program : IHttp2MessageCallback
    {
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne; a Set with no waiter is kept until
        /// the next WaitOne takes it.
        /// </summary>
        private static readonly AutoResetEvent replied = new AutoResetEvent(false);

        /// <summary>
        /// Written by Consume on the callback thread and read by Main after the waits; stays null
        /// if no message arrived in time.
        /// </summary>
        private static Http2ConsumeMessage received;

        static void Main(string[] args)
        {
            Profile profile = new Profile();
            profile.Url = args[0];
            profile.ProductKey = args[1];
            profile.DeviceName = args[2];
            profile.DeviceSecret = args[3];
            profile.ClientId = args[2] + "-example";
            profile.GetDeviceAuthParams();
            IMessageClient client = new MessageClient(profile);
            Program callback = new Program();

            client.DoConnection(callback);
            Console.WriteLine("connected: " + client.IsConnection());

            string topic = "/" + args[1] + "/" + args[2] + "/user/get";
            client.DoSubscribe(topic, callback, response => Reply("subscribe", response));
            replied.WaitOne(5000);

            Message message = new Message();
            message.Payload = Encoding.UTF8.GetBytes(args[4]);
            message.Qos = 1;
            client.DoPublish(topic, message, response => Reply("publish", response));
            // Two waits: one for the publish reply and one for the published message coming back
            // through Consume, in whichever order they arrive.
            replied.WaitOne(5000);
            replied.WaitOne(5000);

            if (received != null)
            {
                client.DoAck(received.Connection, received.Topic, received.MessageId, response => Reply("ack", response));
                replied.WaitOne(5000);
            }

            client.DoUnSubscribe(topic, response => Reply("unsubscribe", response));
            replied.WaitOne(5000);
            Console.WriteLine("disconnected: " + client.DoDisconnection());
        }

        private static void Reply(string action, Http2Response response)
        {
            Console.WriteLine(action + " " + response.Message?.Topic + ": " + response.Code + " " + Encoding.UTF8.GetString(response.Body));
            replied.Set();
        }

        public ConsumeAction Consume(Http2ConsumeMessage http2ConsumeMessage)
        {
            Console.WriteLine("received " + http2ConsumeMessage.Topic + " (id " + http2ConsumeMessage.MessageId + ", qos " + http2ConsumeMessage.Qos + "): " + Encoding.UTF8.GetString(http2ConsumeMessage.Payload));
            received = http2ConsumeMessage;
            replied.Set();
            // 不自动ack, 由上面的DoAck手动ack
            return ConsumeAction.CommitFailure;
        }
    }
}
