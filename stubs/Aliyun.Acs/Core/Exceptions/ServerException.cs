// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
namespace Aliyun.Acs.Core.Exceptions
{
    /// <summary>
    /// 服务端出错(5xx)
    /// </summary>
    public class ServerException : ClientException
    {
        public ServerException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }
}
