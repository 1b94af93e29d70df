namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    /// <summary>
    /// 携带HPACK头块片段的帧: HEADERS, CONTINUATION, PUSH_PROMISE
    /// </summary>
    public interface IFrameContainsHeaders
    {
        byte[] HeaderBlockFragment { get; }
    }
}
