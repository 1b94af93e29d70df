namespace iotxashttp2netsdk.iot.HttpTwo
{
    /// <summary>
    /// 连接状态: 连接请求的响应为200时才是AUTHORIZED
    /// </summary>
    public enum ConnectionStatus
    {
        UNAUTHORIZED,
        AUTHORIZED
    }
}
