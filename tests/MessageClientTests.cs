/*
 * Drives MessageClient end to end against a platform fixture that all tests share: sign-in, topic
 * routing, unsubscribe, publish retries, receiving past the flow-control window, acknowledgement
 * and reconnection after shutdown. Each test builds its own client through Connect, which also
 * attaches a fresh in-memory NLog target, and Dispose disconnects whatever client the test left.
 * Every delegate reply lands in one queue that NextReply reads in order. Messages delivered to a
 * Callback queue there until Next or Take removes them, so tests must consume replies and messages
 * in the order they were produced.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.auth.handler;
using iotxashttp2netsdk.iot.callback;
using iotxashttp2netsdk.iot.connection;
using iotxashttp2netsdk.iot.message;
using NLog;
using NLog.Targets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's jobs through MessageClient as a caller uses it, against stubs/iot-platform.
    /// </summary>
    public class MessageClientTests : IClassFixture<PlatformStandIn>, IDisposable
    {
        /// <summary>
        /// Topic prefix built from the product key and device name that DeviceProfile signs in
        /// with; tests append the remaining topic levels.
        /// </summary>
        private const string Device = "/a1demoProduct/demoDevice";

        private readonly PlatformStandIn platform;
        /// <summary>
        /// Every delegate reply in arrival order; it is never dequeued, and NextReply walks it with
        /// the taken index instead.
        /// </summary>
        private readonly ConcurrentQueue<Http2Response> replies = new ConcurrentQueue<Http2Response>();
        /// <summary>
        /// Default callback passed to DoConnection; it also receives messages for topics subscribed
        /// without a callback of their own.
        /// </summary>
        private readonly Callback callback = new Callback();
        /// <summary>
        /// Replaced on each Connect, so it holds only lines logged after the latest connect.
        /// </summary>
        private MemoryTarget log;
        private IMessageClient client;

        public MessageClientTests(PlatformStandIn platform)
        {
            this.platform = platform;
        }

        public void Dispose()
        {
            client?.DoDisconnection();
        }

        [Fact]
        public void ConnectsWithDeviceAndAppKeySignInButNotWithAWrongSecret()
        {
            Profile device = DeviceProfile("demoDeviceSecret");
            // Builds the auth parameters directly from the profile, separately from the connection
            // made below, and requires the timestamp to be decimal digits only.
            Assert.Matches("^[0-9]+$", AuthHandlerFactory.GetAuthHandler(device).DoAuthHandler()["param-timestamp"]);
            Assert.True(Connect(device).IsConnection());
            Assert.True(client.DoDisconnection());
            Profile appKey = Profile();
            appKey.AppKey = "demoAppKey";
            appKey.AppSecret = "demoAppSecret";
            // Called after the key and secret are set, as GetDeviceAuthParams is in DeviceProfile,
            // so the parameters are built from them.
            appKey.GetAppKeyAuthParams();
            Assert.True(Connect(appKey).IsConnection());
            Assert.True(client.DoDisconnection());

            // A wrong device secret must leave the client unconnected; the platform logs the
            // refusal and the client logs the reason it got back.
            Assert.False(Connect(DeviceProfile("wrongSecret")).IsConnection());
            Assert.True(platform.WaitForLine("signin refused devicename invalid device sign"));
            // Polls the client's log for up to 5 s; if that fails, the assertion message shows
            // every captured line.
            Assert.True(PlatformStandIn.WaitFor(() => log.Logs.Any(l => l.Contains("invalid device sign")), 5000), string.Join("\n", log.Logs));
        }

        [Fact]
        public void SubscribeRoutesMessagesToTheCallbackOfTheirTopicOrFilter()
        {
            Connect(DeviceProfile("demoDeviceSecret"));
            Callback plain = new Callback();
            Callback filtered = new Callback();
            Callback singleLevel = new Callback();
            // Three subscriptions with their own callbacks: an exact topic, a filter with + for
            // one level and # for the rest, and + inside a longer topic.
            client.DoSubscribe(Device + "/user/get", plain, Reply);
            client.DoSubscribe("/a1demoProduct/+/user/#", filtered, Reply);
            client.DoSubscribe("/a1demoProduct/+/thing/status", singleLevel, Reply);
            // No callback here, so messages on this topic go to the default callback given to
            // DoConnection.
            client.DoSubscribe(Device + "/thing/event", Reply);
            // Replies arrive in subscribe order. The first is checked for code 200 and its topic,
            // and the next three are only drained so that later NextReply calls line up with the
            // publishes.
            Http2Response subscribed = NextReply();
            Assert.Equal("200", subscribed.Code);
            Assert.Equal(Device + "/user/get", subscribed.Message.Topic);
            NextReply();
            NextReply();
            NextReply();

            // user/get matches both the exact topic and the user/# filter, yet filtered's first
            // message must be user/a/b. So a message goes only to the exact-topic callback when
            // one exists, and thing/status reaches singleLevel through its + level.
            Publish(Device + "/user/get", "one", 0);
            Publish(Device + "/user/a/b", "two", 0);
            Publish(Device + "/thing/event", "three", 0);
            Publish(Device + "/thing/status", "four", 0);
            Assert.Equal("one", plain.Next().Item2);
            Assert.Equal(Device + "/user/a/b", filtered.Next().Item1);
            Assert.Equal("three", callback.Next().Item2);
            Assert.Equal("four", singleLevel.Next().Item2);
        }

        [Fact]
        public void UnsubscribeStopsTheMessagesOfItsTopic()
        {
            ConnectAndSubscribe();
            client.DoUnSubscribe(Device + "/user/get", Reply);
            Http2Response unsubscribed = NextReply();
            Assert.Equal("200", unsubscribed.Code);
            Assert.Equal(Device + "/user/get", unsubscribed.Message.Topic);

            // Waiting for the platform's pub line confirms the message went out before the
            // callback is checked for being empty.
            Publish(Device + "/user/get", "late", 0);
            Assert.True(platform.WaitForLine("pub " + Device + "/user/get late"));
            Assert.Equal(0, callback.Messages.Count);
        }

        [Fact]
        public void PublishRepliesAndRetriesAFailedQos1Send()
        {
            Profile profile = DeviceProfile("demoDeviceSecret");
            // With two retries, one failed QoS 1 send logs publish message error 1 + 2 = 3 times.
            profile.RetryPubCount = 2;
            Connect(profile);
            Publish(Device + "/user/get", "qos0", 0);
            Publish(Device + "/user/get", "qos1", 1);
            // Publish waits for each reply, so both are in the queue by now; the first is checked
            // for 200 and the last carries the QoS 1 message.
            Assert.Equal("200", replies.First().Code);
            Assert.Equal(1, replies.Last().Message.Qos);

            // Stops the platform with KILL; the finally block restarts it even if an assertion
            // fails, so later steps find it running.
            platform.Stop("KILL");
            try
            {
                // The lost send is made only after every connection reports closed, so it fails
                // instead of racing the shutdown; no reply to it is awaited.
                Assert.True(PlatformStandIn.WaitFor(() => ConnectionImpl.AllConnections.All(c => c.IsClosed), 5000));
                client.DoPublish(Device + "/user/get", Message("lost", 1), Reply);
                Assert.Equal(1 + 2, log.Logs.Count(l => l.Contains("publish message error")));
            }
            finally
            {
                platform.Start();
            }

            // After a send that goes out, the next failure is retried as often again.
            ((MessageClient)client).CreateNewConnection(platform.Url);
            // After a new connection is opened by hand, the closed one is removed from the static
            // AllConnections list, leaving exactly one for Single below even though the call goes
            // through a new ConnectionImpl.
            new ConnectionImpl().RemoveConnection(ConnectionImpl.AllConnections.First(c => c.IsClosed));
            Publish(Device + "/user/get", "sent", 1);
            ConnectionImpl.AllConnections.Single().Close();
            client.DoPublish(Device + "/user/get", Message("lost again", 1), Reply);
            // The three earlier error lines plus three new ones give 2 × (1 + 2) = 6, because the
            // successful send between the two failures restores the full retry count.
            Assert.Equal(2 * (1 + 2), log.Logs.Count(l => l.Contains("publish message error")));
        }

        [Fact]
        public void ReceivesPastTheInitialFlowControlWindow()
        {
            ConnectAndSubscribe();
            // Six 15000-character messages, about 90 KB in total, exceed the 65,535-byte initial
            // window that HTTP/2 starts with; the loop only finishes if the client keeps granting
            // window credit as it reads.
            string large = new string('x', 15000);
            for (int i = 0; i < 6; i++)
            {
                Publish(Device + "/user/get", large + i, 0);
                // Each payload ends with its index, so a dropped or reordered message fails the
                // comparison.
                Assert.Equal(large + i, callback.Next().Item2);
            }
        }

        [Fact]
        public void CommitSuccessAcksAQos1MessageByItselfAndCommitFailureDoesNot()
        {
            ConnectAndSubscribe();
            // CommitFailure on the first QoS 1 message, then CommitSuccess on the second, so only
            // the second should be acked without any DoAck call.
            callback.Action = ConsumeAction.CommitFailure;
            Publish(Device + "/user/get", "kept", 1);
            callback.Next();
            callback.Action = ConsumeAction.CommitSuccess;
            Publish(Device + "/user/get", "done", 1);
            callback.Next();
            string failedId = replies.First().Message.MessageId;
            string doneId = replies.Last().Message.MessageId;
            // The platform logs an ack line for the message committed with CommitSuccess even
            // though the test never calls DoAck.
            Assert.True(platform.WaitForLine("ack " + Device + "/user/get " + doneId));
            Assert.DoesNotContain("ack " + Device + "/user/get " + failedId, platform.Lines());
            // Every request's topic is let go once its response has ended.
            ICollection pending = (ICollection)typeof(MessageClient).GetField("reqInfos", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Reads the private static reqInfos field by reflection, so renaming that field breaks
            // this test; the check polls for up to 5 s and reports how many requests remain.
            Assert.True(PlatformStandIn.WaitFor(() => pending.Count == 0, 5000), pending.Count + " requests kept");
        }

        [Fact]
        public void ManualAckRepliesToTheAckDelegate()
        {
            ConnectAndSubscribe();
            // CommitFailure leaves the ack to the test, which sends it through DoAck using the
            // connection, topic and message id delivered with the message.
            callback.Action = ConsumeAction.CommitFailure;
            Publish(Device + "/user/get", "by hand", 1);
            // Take blocks with no timeout, unlike Callback.Next.
            Http2ConsumeMessage message = callback.Messages.Take();
            client.DoAck(message.Connection, message.Topic, message.MessageId, Reply);
            Http2Response acked = NextReply();
            Assert.Equal("200", acked.Code);
            Assert.Equal(Device + "/user/get", acked.Message.Topic);
            Assert.True(platform.WaitForLine("ack " + Device + "/user/get " + message.MessageId));
        }

        [Fact]
        public void DisconnectClosesTheConnections()
        {
            Connect(DeviceProfile("demoDeviceSecret"));
            Assert.True(client.DoDisconnection());
            Assert.False(client.IsConnection());
            // AllConnections is static and shared by every client, so this also checks that
            // nothing from earlier tests is still open.
            Assert.Empty(ConnectionImpl.AllConnections);
        }

        [Fact]
        public void GoAwayDropsTheConnectionAndTheTimerOpensANewOne()
        {
            // Connects and disconnects one client first, so other connections have existed before
            // the one whose loss is tested.
            Connect(DeviceProfile("demoDeviceSecret")).DoDisconnection();
            Connect(DeviceProfile("demoDeviceSecret"));
            // Stops with TERM rather than the KILL used in the publish test, and the log check
            // below expects the server's shutdown reason to reach the client.
            platform.Stop("TERM");
            try
            {
                Assert.True(PlatformStandIn.WaitFor(() => !client.IsConnection(), 5000));
                Assert.True(PlatformStandIn.WaitFor(() => log.Logs.Any(l => l.Contains("server shutting down")), 5000), string.Join("\n", log.Logs));
                // Each tick tries one new connection, however many connections were opened before.
                Assert.True(PlatformStandIn.WaitFor(() => log.Logs.Any(l => l.Contains("create new connection error")), 11000));
                // The first error line must appear within 11 s, and one more second must pass
                // without a second one, showing a single attempt per tick.
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(1, log.Logs.Count(l => l.Contains("create new connection error")));
            }
            finally
            {
                platform.Start();
            }
            // Allows up to 25 s after restart for the timer to reconnect, and requires exactly one
            // connection afterwards.
            Assert.True(PlatformStandIn.WaitFor(() => client.IsConnection(), 25000));
            Assert.Single(ConnectionImpl.AllConnections);
        }

        /// <summary>
        /// Connects the device, subscribes user/get to the default callback and consumes the
        /// subscribe reply, so the next NextReply belongs to the test.
        /// </summary>
        private void ConnectAndSubscribe()
        {
            Connect(DeviceProfile("demoDeviceSecret"));
            client.DoSubscribe(Device + "/user/get", callback, Reply);
            NextReply();
        }

        private Profile Profile()
        {
            Profile profile = new Profile();
            profile.Url = platform.Url;
            return profile;
        }

        /// <summary>
        /// Fills in the demo device identity and builds its auth parameters; only the secret
        /// differs between the sign-ins that succeed and fail.
        /// </summary>
        private Profile DeviceProfile(string deviceSecret)
        {
            Profile profile = Profile();
            profile.ProductKey = "a1demoProduct";
            profile.DeviceName = "demoDevice";
            profile.DeviceSecret = deviceSecret;
            profile.ClientId = "tests";
            profile.GetDeviceAuthParams();
            return profile;
        }

        /// <summary>
        /// Replaces client and log. The rule is added to the current NLog configuration and
        /// existing loggers are reconfigured so the new target receives at once; earlier targets
        /// stay attached.
        /// </summary>
        private IMessageClient Connect(Profile profile)
        {
            client = new MessageClient(profile);
            log = new MemoryTarget { Layout = "${message}" };
            LogManager.Configuration.AddRuleForAllLevels(log);
            LogManager.ReconfigExistingLoggers();
            client.DoConnection(callback);
            return client;
        }

        /// <summary>
        /// Publishes through the client and waits for the PublishDelegate's reply.
        /// </summary>
        private void Publish(string topic, string payload, int qos)
        {
            client.DoPublish(topic, Message(payload, qos), Reply);
            // Waiting here keeps NextReply's index in step with the publish order.
            NextReply();
        }

        private static Message Message(string payload, int qos)
        {
            Message message = new Message();
            message.Payload = Encoding.UTF8.GetBytes(payload);
            message.Qos = qos;
            return message;
        }

        private void Reply(Http2Response response)
        {
            replies.Enqueue(response);
        }

        /// <summary>
        /// Number of replies already handed out, used as the reading position because replies is
        /// never dequeued.
        /// </summary>
        private int taken;

        /// <summary>
        /// Waits up to 5 s for a reply beyond taken and returns it; ElementAt enumerates a snapshot
        /// of the queue from the start each time.
        /// </summary>
        private Http2Response NextReply()
        {
            Assert.True(PlatformStandIn.WaitFor(() => replies.Count > taken, 5000), "no reply");
            return replies.ElementAt(taken++);
        }

        /// <summary>
        /// Records each delivered message and returns whatever Action holds at that moment; tests
        /// switch Action between publishes to choose how the next message is committed.
        /// </summary>
        private class Callback : IHttp2MessageCallback
        {
            public readonly BlockingCollection<Http2ConsumeMessage> Messages = new BlockingCollection<Http2ConsumeMessage>();

            public ConsumeAction Action = ConsumeAction.CommitSuccess;

            public ConsumeAction Consume(Http2ConsumeMessage http2ConsumeMessage)
            {
                Messages.Add(http2ConsumeMessage);
                return Action;
            }

            /// <summary>
            /// Removes the next message, waiting up to 5 s, and returns its topic and its payload
            /// decoded as UTF-8.
            /// </summary>
            public Tuple<string, string> Next()
            {
                Assert.True(Messages.TryTake(out Http2ConsumeMessage message, 5000), "no message");
                return Tuple.Create(message.Topic, Encoding.UTF8.GetString(message.Payload));
            }
        }
    }
}
