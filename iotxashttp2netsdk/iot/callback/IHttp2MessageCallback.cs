namespace iotxashttp2netsdk.iot.callback
{
    /// <summary>
    /// 消息回调: 消费一条推送的消息, 返回的ConsumeAction决定是否自动ack
    /// </summary>
    public interface IHttp2MessageCallback
    {
        ConsumeAction Consume(Http2ConsumeMessage http2ConsumeMessage);
    }
}
