/*
 * Contract for producing the sign-in parameters that the connection request sends as headers.
 */
using System.Collections.Generic;

namespace iotxashttp2netsdk.iot.auth.handler
{
    /// <summary>
    /// 生成登录参数, 每一项以"x-auth-"为前缀作为连接请求的header
    /// </summary>
    public interface IAuthHandler
    {
        Dictionary<string, string> DoAuthHandler();
    }
}
