/*
 * Runs device messaging over HTTP/2. It opens connections with auth and SDK headers, and sends
 * subscribe, unsubscribe, publish and ack requests on a connection taken from the shared pool.
 * Nearly all state is static, so the instances that listeners create with the parameterless
 * constructor use the collections, decoder and delegates set by the profile constructor. Each
 * request gets a GUID request id that reqInfos maps to its topic; the stream's listener returns
 * frames with that id, and the matching On…DataRead method parses the stream's headers, calls the
 * stored delegate and drops both entries when the stream ends. OnDataRead handles frames keyed by
 * connection and stream: it picks a topic or wildcard callback, falls back to the connection
 * callback, and can auto-ack. Publishes with non-zero QoS that fail are resent using a per-topic
 * retry count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Timers;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.auth.handler;
using iotxashttp2netsdk.iot.callback;
using iotxashttp2netsdk.iot.client;
using iotxashttp2netsdk.iot.connection;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.listener;
using iotxashttp2netsdk.iot.log;
using NLog;
using iotxashttp2netsdk.iot.retry;

namespace iotxashttp2netsdk.iot.message
{
    /// <summary>
    /// MessageClient类,提供建立"连接",断开"连接",订阅Topic,取消订阅,发布消息,ack操作
    /// </summary>
    public class MessageClient : IMessageClient
    {
        private readonly static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only by the profile constructor. It is null in instances the listeners create, so
        /// any method those instances reach must not read it.
        /// </summary>
        private readonly Profile profile;

        private  IotHttp2Client client;

        /// <summary>
        /// Shared client that sends the connect, request and disconnect calls. CreateNewConnection
        /// builds its own client instead.
        /// </summary>
        private static IotHttp2ConnClient connClient;

        private static IAuthHandler authHandler;

        private DelegateHandler handler;


        private DelegateConnHandler connHandler;

        private static ConsumeDelegate consumeDelegateHandler;

        /// <summary>
        /// Each delegate slot holds only the most recent delegate passed in. A later call replaces
        /// it for every pending response of that kind, not only its own.
        /// </summary>
        private static PublishDelegate publishDelegateHandler;

        private static UnSubscribeDelegate unSubscribeDelegateHandler;

        private static SubscribeDelegate subscribeDelegateHandler;

        private static AckDelegate ackDelegateHandler;

        /// <summary>
        /// Connection-wide callback from DoConnection. OnDataRead uses it when no topic callback
        /// matches.
        /// </summary>
        private static IHttp2MessageCallback http2MessageCallback;

        private const string headerPre = "x-auth-";

        private string url;

        private const string ASYNC_STATE = "complete ok";

        //响应header, 按stream保存: 请求的用请求id, 推送的用连接id加stream id; stream结束时移除
        private static ConcurrentDictionary<string, NameValueCollection> streamHeaders;

        //订阅信息集合
        private static List<SubscribeInfo> subscribeInfos;

        //请求信息,rid,topic
        private static ConcurrentDictionary<string, string> reqInfos;

        //重发信息集合
        private static List<Retry> retryInfos;

        //连接集合
        private static ConnectionImpl connectionImpl;

        //连接URI路径
        private const string PATH_CONNECTION = "/message/echo/success";

        //订阅URI路径
        private const string PATH_MESSAGE_SUB = "/message/sub";

        //取消订阅URI路径
        private const string PATH_MESSAGE_UNSUB = "/message/unsub";

        //发布URI路径
        private const string PATH_MESSAGE_PUB = "/message/pub";

        //ACK URI路径
        private const string PATH_MESSAGE_ACK = "/message/ack";

        //拉消息URI路径
        private const string PATH_MESSAGE_POLL = "/message/poll";

        //响应MessageId
        private const string MESSAGE_ID = "x-message-id";

        //响应QOS
        private const string QOS = "x-qos";

        //响应Topic
        private const string TOPIC = "x-topic";
        /// <summary>
        /// ":status" is the HTTP/2 pseudo-header that carries the response code.
        /// </summary>
        private const string RESPONSE_STATUS = ":status";

        //SDK版本
        private const string HEADER_X_SDK_VERSION = "x-sdk-version";
        private const string HEADER_X_SDK_VERSION_NAME = "x-sdk-version-name";
        private const string HEADER_X_SDK_PLATFORM = "x-sdk-platform";

        private const string X_SDK_VERSION = "1.0.2";
        private const string X_SDK_VERSION_NAME = "v1.0.2";
        private const string X_SDK_PLATFORM = "csharp";

        /// <summary>
        /// One decoder serves every header block on every connection, so its HPACK table state
        /// carries over from one call to the next.
        /// </summary>
        private static HttpTwo.HPack.Decoder hpackDecoder;

        //是否清除会话
        private static bool cleanSession;

        /// <summary>
        /// Leaves all instance fields at their defaults. An instance built this way works only with
        /// static state that an earlier profile constructor set up.
        /// </summary>
        public MessageClient()
        {
        }

        /// <summary>
        /// Replaces every static collection and the shared client. Building a second client this
        /// way discards the first one's pending requests, subscriptions and retries.
        /// </summary>
        public MessageClient(Profile profile)
        {
            this.profile = profile;
            authHandler = AuthHandlerFactory.GetAuthHandler(profile);
            client = new IotHttp2Client(profile.Url);
            connClient = new IotHttp2ConnClient(profile.Url);
            url = profile.Url;
            cleanSession = profile.CleanSession;
            hpackDecoder = new HttpTwo.HPack.Decoder(8192, 4096);
            subscribeInfos = new List<SubscribeInfo>();
            streamHeaders = new ConcurrentDictionary<string, NameValueCollection>();
            reqInfos = new ConcurrentDictionary<string, string>();
            retryInfos = new List<Retry>();
            connectionImpl = new ConnectionImpl();
            // Installs the logging configuration as part of setup.
            new NlogInit();
        }

        /// <summary>
        /// 建立连接,Http2.0连接已单例模式
        /// </summary>
        public void DoConnection(IHttp2MessageCallback callback)
        {
            http2MessageCallback = callback;
            NameValueCollection connectionHeaders = AuthHeaders();
            connectionHeaders.Add(GetDefaultHeaders());
            connectionHeaders.Add("x-clear-session", profile.CleanSession ? "1":"0");
            // Built before the try, so a malformed URL throws UriFormatException out of this
            // method instead of being logged.
            Uri uri = GetUri(url + PATH_CONNECTION);

            try
            {
                //设置最大连接数
                SettingListener settingListener = new SettingListener(profile.IsMultiConnection?2:1, url);
                connHandler = connClient.SendRequest;
                // The SettingListener above only stores 2 or 1 and the URL in static fields for
                // the reconnect timer. EndInvoke right after BeginInvoke waits for SendRequest, so
                // the call is synchronous and any exception it throws lands in the catch.
                IAsyncResult async = connHandler.BeginInvoke(uri, connectionHeaders, null, null, ASYNC_STATE);
                Http2Connection connection = connHandler.EndInvoke(async);
                // A null connection is not added, so IsConnection stays false.
                if (connection != null)
                { 
                    connectionImpl.AddNewConnection(connection);
                }
    
            }catch (Exception e){
                logger.Error("connection server error, cause error message:{}", e.Message);

            }

        }

        /// <summary>
        /// Http2断开连接,且移除订阅信息列表
        /// </summary>
        public bool DoDisconnection()
        {
            try
            {
                 // Emptying the pool makes later subscribe and publish calls log and return. The
                 // reconnect timer is stopped as well, because with an empty pool each tick would
                 // open a new connection.
                 ConnectionImpl.AllConnections.Clear();
                //清除订阅map集合
                reqInfos.Clear();

                //清楚topic订阅回调列表
                subscribeInfos.Clear();

                //清除残留的定时器订阅
                retryInfos.Clear();

                //停止该定时器
                SettingListener.ShutDown();

                //关闭http2连接
                Http2Client.ShutDown();

                DelegateDisconnectionHandler disconnectionHandler = connClient.Disconnection;
                IAsyncResult asyncResult = disconnectionHandler.BeginInvoke(null, ASYNC_STATE);
                // Returns whatever the shared client's Disconnection reports. Any exception makes
                // the result false.
                return disconnectionHandler.EndInvoke(asyncResult);

            }catch (Exception e){
                logger.Error("shutdown http2 error, cause error message:{}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// 判断连接是否存活
        /// </summary>
        public bool IsConnection()
        {
            // Only checks whether the pool yields a non-null connection.
            return connectionImpl.GetRandomConnection() != null;
        }

        /// <summary>
        /// Topic订阅
        /// </summary>
        /// <param name="topic">Topic</param>
        /// <param name="callback">消息回调处理函数</param>
        /// <param name="subscribeDelegate">订阅回调处理函数</param>
        public void DoSubscribe(string topic, IHttp2MessageCallback callback, SubscribeDelegate subscribeDelegate)
        {
            // The callback is registered before the request is sent, so a message that arrives
            // right after the subscribe already finds it.
            SetMessageListener(topic, callback);
            DoSubscribe(topic, subscribeDelegate);

        }

        /// <summary>
        /// Topic订阅
        /// </summary>
        /// <param name="topic">topic</param>
        public void DoSubscribe(string topic, SubscribeDelegate subscribeDelegate)
        {
            
            subscribeDelegateHandler = subscribeDelegate;
            NameValueCollection subscribeHeaders = new NameValueCollection();
            // The topic is appended as it is: topic "/a/b" gives path "/message/sub/a/b".
            subscribeHeaders.Add(":path", PATH_MESSAGE_SUB + topic);
            subscribeHeaders.Add(GetDefaultHeaders());
            Http2Connection connection = connectionImpl.GetRandomConnection();

            // With no connection nothing is sent, and the subscribe delegate is never called for
            // this topic.
            if (connection == null)
            {
                logger.Info("fail to subscribe, no connection exists");
                return;
            }

            try
            {
                string rid = Guid.NewGuid().ToString();
                // A new GUID per call keeps keys unique. The entry is removed when its response ends.
                reqInfos.TryAdd(rid, topic);
                DelegateConnStateHandler connStateHandler = connClient.SendConnStateRequest;
                // SubscribeListener receives the stream's frames, and the rid lets
                // OnSubscribeDataRead find the topic again. EndInvoke waits for the send and
                // rethrows its errors into the catch.
                IAsyncResult async = connStateHandler.BeginInvoke(connection, subscribeHeaders, null, new SubscribeListener(), rid, null, ASYNC_STATE);
                connStateHandler.EndInvoke(async);

            }
            catch (Exception e)
            {
                logger.Error("subscribe topic error, cause error message:{}", e.Message);
            }
        }
            
        /// <summary>
        /// 取消订阅
        /// </summary>
        public void DoUnSubscribe(string topic, UnSubscribeDelegate unSubscribeDelegate)
        {
            unSubscribeDelegateHandler = unSubscribeDelegate;
            NameValueCollection unSubscribeHeaders = new NameValueCollection();
            // Same path rule as subscribe: topic "/a" gives "/message/unsub/a".
            unSubscribeHeaders.Add(":path", PATH_MESSAGE_UNSUB + topic);
            unSubscribeHeaders.Add(GetDefaultHeaders());
            Http2Connection connection = connectionImpl.GetRandomConnection();
            if (connection == null)
            {
                logger.Info("fail to cancel subscribe, no connection exists");
                return;
            }

            try
            {
                string rid = Guid.NewGuid().ToString();
                // The entry is removed by RemoveReqInfo when the unsubscribe response stream ends.
                reqInfos.TryAdd(rid, topic);

                DelegateConnStateHandler connStateHandler = connClient.SendConnStateRequest;
                IAsyncResult async = connStateHandler.BeginInvoke(connection, unSubscribeHeaders, null, new UnSubscribeListener(), rid, null, ASYNC_STATE);
                connStateHandler.EndInvoke(async);
            }
            catch (Exception e)
            {
                logger.Error("unsubscribe topic error, cause error message:{}", e.Message);
            }
        }

        /// <summary>
        /// 发Topic消息
        /// </summary>
        /// <param name="message">消息对象</param>
        /// <param name="topic">topic</param>
        public void DoPublish(string topic, Message message, PublishDelegate publishDelegate)
        {
            // Every publish response, including those of resends, goes to the delegate from the
            // latest DoPublish call.
            publishDelegateHandler = publishDelegate;
            NameValueCollection publishHeaders = new NameValueCollection();
            publishHeaders.Add(":path", PATH_MESSAGE_PUB + topic);
            publishHeaders.Add(GetDefaultHeaders());
            publishHeaders.Add(QOS, message.Qos.ToString());
            // Set leaves a single content-length value equal to the payload's length.
            publishHeaders.Set("content-length", message.Payload.Length.ToString());

            Http2Connection connection = connectionImpl.GetRandomConnection();

            // A missing connection logs and returns without throwing, so it never starts a retry.
            if (connection == null)
            {
                logger.Info("fail to publish, no connection exists");
                return;
            }


            try
            {
                string rid = Guid.NewGuid().ToString();
                reqInfos.TryAdd(rid, topic);
                DelegateConnStateHandler connStateHandler = connClient.SendConnStateRequest;
                IAsyncResult async = connStateHandler.BeginInvoke(connection, publishHeaders, message.Payload, new PublishListener(), rid, null, ASYNC_STATE);
                connStateHandler.EndInvoke(async);
                // A send that went out gives the topic its full retry count again.
                retryInfos.RemoveAll(x => x.Topic.Equals(topic));

            }catch (Exception e){
                logger.Error("publish message error, cause error message:{}", e.Message);

                // A QoS 0 message is dropped after one failed send.
                if (message.Qos == 0)
                {
                    return;
                }


                // Both branches below reuse the topic's Retry if one exists, which keeps its
                // lowered count across nested resends. Otherwise they start a new Retry with
                // RetryPubCount.
                Retry retry;
                //按topic添加重试信息到retryInfos
                if (retryInfos.Count == 0)
                {
                    retry = new Retry(topic, TimeSpan.FromSeconds(profile.RetryIntervalTime), profile.RetryPubCount);
                    retryInfos.Add(retry);
                }
                else if ((retry = retryInfos.Find(x => x.Topic.Equals(topic))) == null) {
                        retry = new Retry(topic, TimeSpan.FromSeconds(profile.RetryIntervalTime), profile.RetryPubCount);
                        retryInfos.Add(retry);
                }

                //重试发布
                DoRetryPublishAsync(topic, message, publishDelegate, retry);
            }
        }

        /// <summary>
        /// 手动Ack
        /// </summary>
        /// <param name="connection">Http2Connection</param>
        /// <param name="topic">Topic</param>
        /// <param name="messageId">messageId</param>
        public void DoAck(Http2Connection connection, string topic, string messageId, AckDelegate ackDelegate)
        {
            // AckListener sends the response to OnAckDataRead, which calls this delegate.
            // Auto-acks pass no listener and never reach it.
            ackDelegateHandler = ackDelegate;
            DoAutoAck(connection, topic, messageId, new AckListener());
        }

        /// <summary>
        /// 设置消息等到回调listener
        /// </summary>
        public void SetMessageListener(string topic, IHttp2MessageCallback messageCallback)
        {
            // Three cases: a new topic with a callback is added; a known topic gets its callback
            // replaced, even by null; a new topic with a null callback changes nothing, because
            // Find returns null.
            if (!subscribeInfos.Exists(x => x.topic.Equals(topic)) && messageCallback != null)
            {
                subscribeInfos.Add(new SubscribeInfo(topic,messageCallback));
            }
            else
            {
                SubscribeInfo subscribeinfo = subscribeInfos.Find(p => p.topic == topic);
                if (subscribeinfo != null)
                {
                    subscribeinfo.http2MessageCallback = messageCallback;
                }
            }
        }

        /// <summary>
        /// 自动ACK
        /// </summary>
        /// <param name="connection">Http2Connection</param>
        /// <param name="topic">Topic</param>
        /// <param name="messageId">messageId</param>
        private void DoAutoAck(Http2Connection connection, string topic, string messageId, IConnectionListener listener)
        {
            NameValueCollection ackHeaders = new NameValueCollection();
            ackHeaders.Add(":path", PATH_MESSAGE_ACK + topic);
            ackHeaders.Add(GetDefaultHeaders());
            // Set leaves a single x-message-id value.
            ackHeaders.Set(MESSAGE_ID, messageId);


            try
            {
                string rid = Guid.NewGuid().ToString();
                // Only a listener reads the topic back, so an auto-ack records none.
                if (listener != null)
                {
                    reqInfos.TryAdd(rid, topic);
                }
                DelegateConnStateHandler connStateHandler = connClient.SendConnStateRequest;
                // With a null listener nothing here handles the ack's response frames.
                IAsyncResult async = connStateHandler.BeginInvoke(connection, ackHeaders, null, listener, rid, null, ASYNC_STATE);
                connStateHandler.EndInvoke(async);
            }
            catch (Exception e)
            {
                logger.Error("ack message error, cause error message:{}", e.Message);
            }
        }

        /// <summary>
        /// Unlike DoConnection, this puts ":path" in the headers, reads cleanSession from the
        /// static field and uses a client for the given url. It therefore works on instances built
        /// without a profile. It creates no SettingListener.
        /// </summary>
        public void CreateNewConnection(string url)
        {
            NameValueCollection connectionHeaders = AuthHeaders();
            connectionHeaders.Add(":path", PATH_CONNECTION);
            connectionHeaders.Add(GetDefaultHeaders());
            connectionHeaders.Add("x-clear-session", cleanSession?"1": "0");

            try
            {
                IotHttp2ConnClient connClient = new IotHttp2ConnClient(url);
                Uri uri = GetUri(url + PATH_CONNECTION);
                connHandler = connClient.SendRequest;
                IAsyncResult async = connHandler.BeginInvoke(uri, connectionHeaders, null, null, ASYNC_STATE);
                // Synchronous like DoConnection. A null result adds nothing to the pool.
                Http2Connection connection = connHandler.EndInvoke(async);
                if (connection != null)
                {
                    connectionImpl.AddNewConnection(connection);
                }

            }
            catch (Exception e)
            {
                logger.Error("create new connection error, cause error message:{}", e.Message);

            }

        }

        /// <summary>
        /// 回调消费消息
        /// </summary>
        public void OnDataRead(Frame f, Http2Connection connection)
        {
            TranslateFrames frames = new TranslateFrames();
            Tuple<List<byte>, List<byte>> tupleData = frames.ParseFrames(f);
            List<byte> headerData = tupleData.Item1;
            List<byte> messageData = tupleData.Item2;
            // These streams carry no request id, so their headers are keyed by connection id and
            // stream id: connection c with stream 4 gives "c/4".
            NameValueCollection responseHeaders = StreamHeaders(connection.ConnectionId + "/" + f.StreamIdentifier, f, headerData);
            // Only a frame that carries headers can mark the connection AUTHORIZED, and only when
            // ":status" equals Codes.Success.
            if (headerData.Count > 0)
            {
                //设置Http2连接状态为AUTHORIZED
                if (Codes.Success.Equals(responseHeaders[RESPONSE_STATUS]))
                {
                    connection.Status = ConnectionStatus.AUTHORIZED;
                }
            }
            // A payload alone yields no message; the stream's headers must also be known.
            if (messageData.Count > 0)
            {

                Http2ConsumeMessage http2ConsumeMessage = new Http2ConsumeMessage();
                http2ConsumeMessage.Payload = messageData.ToArray();
                http2ConsumeMessage.Connection = connection;
                // Without a header block on this stream, responseHeaders is empty.
                if (responseHeaders.Count > 0)
                {
                    http2ConsumeMessage.MessageId = responseHeaders[MESSAGE_ID];
                    http2ConsumeMessage.Topic = responseHeaders[TOPIC];
                    if (responseHeaders[QOS] != null)//设置Qos
                    {
                        http2ConsumeMessage.Qos = Convert.ToInt32(responseHeaders[QOS]);
                    }
                    // A message without an x-qos header is dropped here, before any callback runs.
                    if (responseHeaders[QOS] == null)
                    {
                        return;
                    }

                    //处理回调
                    //设置消费状态默认为commitFailure

                    ConsumeAction consumeAction = ConsumeAction.CommitFailure;
                    //回调消费消息
                    IHttp2MessageCallback http2MessageCallback = getCallback(http2ConsumeMessage.Topic);
                    // A topic callback takes priority. The local variable hides the static field,
                    // so the else branch reaches the connection callback through the class name.
                    if (http2MessageCallback != null)
                    {
                        consumeAction = http2MessageCallback.Consume(http2ConsumeMessage);
                    }
                    else
                    {
                        consumeAction = MessageClient.http2MessageCallback.Consume(http2ConsumeMessage);
                    }

                    // An ack goes out only when the consumer returns CommitSuccess and
                    // Message.NeedAck accepts the QoS. It uses the connection the message arrived
                    // on.
                    if (ConsumeAction.CommitSuccess.Equals(consumeAction) && Message.NeedAck(http2ConsumeMessage.Qos))
                    {
                        //自动ack
                        DoAutoAck(connection, http2ConsumeMessage.Topic, http2ConsumeMessage.MessageId, null);
                    }
                }
            }
        }


        /// <summary>
        /// 获取topic所对应的消息回调
        /// </summary>
        /// <returns>消息回调</returns>
        private IHttp2MessageCallback getCallback(string topicFullName)
        {
            // Returning null sends OnDataRead to the connection callback.
            if (subscribeInfos.Count == 0)
            {
                return null;
            }
            //订阅topic调用
            var subscribeInfo = subscribeInfos.Find(x => x.topic.Equals(topicFullName));
            // An exact topic match wins over any wildcard filter, even one that was added earlier.
            if (subscribeInfo != null)
            {
                return subscribeInfo.http2MessageCallback;
            }
            //遍历回调函数是否存在
            foreach (SubscribeInfo info in subscribeInfos)
            {
                //通配符匹配
                if (isMatch(topicFullName, info.topic))
                {
                    // Wildcard filters are tried in the order they were added, and the first
                    // match's callback is used.
                    return info.http2MessageCallback;
                }
            }
            return null;
        }

        /// <summary>
        /// "+" and "#" each accept any single segment up to the filter's length; past it, only a
        /// filter ending in "#" accepts more. For example, "/a/+/#" matches "/a/b/c/d" but not
        /// "/a", and "/a/+/c" matches "/a/b/c" but not "/a/b/c/d".
        /// </summary>
        private bool isMatch(string topicFullName, string topicFilter)
        {
            // A leading "/" gives an empty first segment on both sides: "/a/+" splits into "",
            // "a", "+". The empty segments compare equal.
            string[] topics = topicFilter.Split('/');
            string[] topicRealNames = topicFullName.Split('/');
            // This check also keeps topicRealNames[i] in range in the loop below.
            if (topicRealNames.Length < topics.Length)
            {
                return false;
            }
            if (!"#".Equals(topics[topics.Length - 1]) && topicRealNames.Length != topics.Length)
            {//不以#结尾时层级数须相同
                return false;
            }
            for (var i = 0; i < topics.Length; i++)
            {
                // A "#" in the middle of a filter matches exactly one segment, the same as "+".
                if (!"#".Equals(topics[i]) && !"+".Equals(topics[i]) && !topicRealNames[i].Equals(topics[i]))
                {
                    return false;
                }
            }
            return true;
        }



        /// <summary>
        /// 处理发消息回调
        /// </summary>
        public void OnPublishDataRead(Frame f, string reqId)
        {
            TranslateFrames frames = new TranslateFrames();

            Tuple<List<byte>, List<byte>> tupleData = frames.ParseFrames(f);
            List<byte> headerData = tupleData.Item1;
            List<byte> messageData = tupleData.Item2;
            // Keyed by request id. The first frame that carries headers stores them for the data
            // frames that follow.
            NameValueCollection responseHeaders = StreamHeaders(reqId, f, headerData);
            // Only frames with a payload reach the delegate. A frame with headers alone just
            // stores them.
            if (messageData.Count > 0)
            {
                Http2Response http2Response = new Http2Response();
                http2Response.Body = messageData.ToArray();
                // If the headers are unknown, the response carries only the body, and Code and
                // Message stay unset.
                if (responseHeaders.Count > 0)
                {
                    http2Response.Code = responseHeaders[RESPONSE_STATUS];
                    Message message = new Message();
                    message.MessageId = responseHeaders[MESSAGE_ID];
                    if (responseHeaders[QOS] != null)//设置Qos
                    {
                        message.Qos = Convert.ToInt32(responseHeaders[QOS]);
                    }
                    // reqInfos still holds the topic here because RemoveReqInfo runs after the
                    // delegate. The indexer throws KeyNotFoundException if the entry is missing.
                    message.Topic = reqInfos[reqId];
                    http2Response.Message = message;
                }
                publishDelegateHandler(http2Response);
            }
            // Dropping the entry when the stream ends keeps reqInfos from growing with finished
            // requests.
            RemoveReqInfo(f, reqId);
        }
        /// <summary>
        /// 处理取消订阅回调
        /// </summary>
        public void OnUnSubscribeDataRead(Frame f, string reqId)
        {
            TranslateFrames frames = new TranslateFrames();

            Tuple<List<byte>, List<byte>> tupleData = frames.ParseFrames(f);
            List<byte> headerData = tupleData.Item1;
            List<byte> messageData = tupleData.Item2;
            NameValueCollection responseHeaders = StreamHeaders(reqId, f, headerData);
            if (messageData.Count > 0)
            {
                Http2Response http2Response = new Http2Response();
                http2Response.Body = messageData.ToArray();
                if (responseHeaders.Count > 0)
                {
                    http2Response.Code = responseHeaders[RESPONSE_STATUS];
                }
                // Unlike publish, a Message with the topic is attached even when the headers are
                // unknown.
                Message message = new Message();
                message.Topic = reqInfos[reqId];
                http2Response.Message = message;
                unSubscribeDelegateHandler(http2Response);

            }
            RemoveReqInfo(f, reqId);
        }
        /// <summary>
        /// 处理订阅回调
        /// </summary>
        public void OnSubscribeDataRead(Frame f, string reqId)
        {
            TranslateFrames frames = new TranslateFrames();

            Tuple<List<byte>, List<byte>> tupleData = frames.ParseFrames(f);
            List<byte> headerData = tupleData.Item1;
            List<byte> messageData = tupleData.Item2;
            NameValueCollection responseHeaders = StreamHeaders(reqId, f, headerData);
            if (messageData.Count > 0)
            {
                Http2Response http2Response = new Http2Response();
                http2Response.Body = messageData.ToArray();
                if (responseHeaders.Count > 0)
                {
                    http2Response.Code = responseHeaders[RESPONSE_STATUS];
                }
                // A Message with the request's topic is attached whether or not the headers are
                // known.
                Message message = new Message();
                message.Topic = reqInfos[reqId];
                http2Response.Message = message;
                subscribeDelegateHandler(http2Response);
            }
            RemoveReqInfo(f, reqId);
        }

        /// <summary>
        /// 处理手动ack回调
        /// </summary>
        public void OnAckDataRead(Frame f, string reqId)
        {
            TranslateFrames frames = new TranslateFrames();

            Tuple<List<byte>, List<byte>> tupleData = frames.ParseFrames(f);
            List<byte> headerData = tupleData.Item1;
            List<byte> messageData = tupleData.Item2;
            NameValueCollection responseHeaders = StreamHeaders(reqId, f, headerData);
            if (messageData.Count > 0)
            {
                Http2Response http2Response = new Http2Response();
                http2Response.Body = messageData.ToArray();
                if (responseHeaders.Count > 0)
                {
                    http2Response.Code = responseHeaders[RESPONSE_STATUS];
                }
                // A Message with the request's topic is attached whether or not the headers are
                // known.
                Message message = new Message();
                message.Topic = reqInfos[reqId];
                http2Response.Message = message;
                ackDelegateHandler(http2Response);
            }
            RemoveReqInfo(f, reqId);
        }

        /// <summary>
        /// 获取请求header
        /// </summary>
        private NameValueCollection AuthHeaders()
        {
            NameValueCollection connectionHeaders = new NameValueCollection();

            // A key k from the auth handler is sent as "x-auth-k".
            var headers = authHandler.DoAuthHandler();
            foreach (var headersItem in headers)
            {
                connectionHeaders.Add(headerPre + headersItem.Key, headersItem.Value);
            }
            return connectionHeaders;
        }

        /// <summary>
        /// 解析返回响应header
        /// </summary>
        private static NameValueCollection ParseHeaderData(Byte[] data)
        {
            return new Http2Decoder().Http2HeaderDecoder(hpackDecoder, data);
        }

        /// <summary>
        /// 取stream的响应header: 帧带header时解析并保存, stream结束时移除; 没有则为空集合
        /// </summary>
        private static NameValueCollection StreamHeaders(string streamKey, Frame f, List<byte> headerData)
        {
            if (headerData.Count > 0)
            {
                // The indexer overwrites, so a later header block on the same stream replaces the
                // earlier one.
                streamHeaders[streamKey] = ParseHeaderData(headerData.ToArray());
            }
            NameValueCollection headers;
            // At END_STREAM the entry is removed as it is read, so a headers frame that also ends
            // its stream is stored and dropped in the same call. Otherwise the entry stays for
            // later frames.
            bool found = f.HasFlag(Frame.FLAG_END_STREAM) ? streamHeaders.TryRemove(streamKey, out headers) : streamHeaders.TryGetValue(streamKey, out headers);
            // An empty collection stands for unknown headers, which callers detect through Count.
            return found ? headers : new NameValueCollection();
        }

        /// <summary>
        /// 请求的响应结束后移除其请求信息
        /// </summary>
        private static void RemoveReqInfo(Frame f, string reqId)
        {
            if (f.HasFlag(Frame.FLAG_END_STREAM))
            {
                reqInfos.TryRemove(reqId, out _);
            }
        }

        private Uri GetUri(string path)
        {
            // Throws UriFormatException when the string isn't an absolute URI.
            return new Uri(path);
        }

        /// <summary>
        /// 发送重试
        /// </summary>
        public void DoRetryPublishAsync(string topic, Message message, PublishDelegate publishDelegate, Retry retry)
        {
            // DoPublish catches its own errors, so each pass breaks after one try. The limit comes
            // from recursion instead: a failed DoPublish finds this Retry again and calls back
            // here with the lowered count. With RetryPubCount 3 the counts run 3, 2, 1, 0, which
            // gives three resends; a count of 0 at the start gives none.
            int count = retry.RetryCount;
            for (var index = 0; index < count; index++)
            {
                try
                {
                    // The count is lowered before sending so that the nested call reads the
                    // smaller value. A resend that succeeds removes the Retry inside DoPublish.
                    retryInfos.Where(w => w.Topic.Equals(retry.Topic)).ToList().ForEach(s => s.RetryCount -= 1);
                    DoPublish(topic, message, publishDelegate);
                    break;
                }
                catch (System.Exception e)
                {
                    logger.Info("retry publish has failed error:{}", e.Message);
                    continue;
                }
            }
        }

        /// <summary>
        /// 获取sdk默认请求Header
        /// </summary>
        private NameValueCollection GetDefaultHeaders()
        {
            // Builds a new collection on each call, because callers merge it into their own
            // headers with Add.
            NameValueCollection headers = new NameValueCollection();
            headers.Add(HEADER_X_SDK_VERSION, X_SDK_VERSION);
            headers.Add(HEADER_X_SDK_VERSION_NAME, X_SDK_VERSION_NAME);
            headers.Add(HEADER_X_SDK_PLATFORM, X_SDK_PLATFORM);
            return headers;
        }
    }
}
