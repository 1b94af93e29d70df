// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System;

namespace Aliyun.Acs.Core.Exceptions
{
    /// <summary>
    /// 请求被拒绝(4xx)或没有应答(SDK.HttpError)
    /// </summary>
    public class ClientException : Exception
    {
        public ClientException(string errorCode, string errorMessage) : base(errorCode + ": " + errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public string ErrorCode { get; }

        public string ErrorMessage { get; }
    }
}
