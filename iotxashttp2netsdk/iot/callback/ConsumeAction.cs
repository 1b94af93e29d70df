namespace iotxashttp2netsdk.iot.callback
{
    /// <summary>
    /// 消费结果: CommitSuccess的QoS 1消息会被自动ack
    /// </summary>
    public enum ConsumeAction
    {
        CommitSuccess,
        CommitFailure
    }
}
