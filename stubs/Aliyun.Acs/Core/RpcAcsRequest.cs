// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System.Collections.Generic;
using Aliyun.Acs.Core.Transform;

namespace Aliyun.Acs.Core
{
    /// <summary>
    /// RPC风格的OpenAPI请求: 产品、版本、Action和请求自己的参数
    /// </summary>
    public abstract class RpcAcsRequest<T> where T : AcsResponse
    {
        protected RpcAcsRequest(string product, string version, string action, string locationProduct)
        {
            Product = product;
            Version = version;
            ActionName = action;
            LocationProduct = locationProduct;
        }

        public string Product { get; }

        public string Version { get; }

        public string ActionName { get; }

        public string LocationProduct { get; }

        public Dictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();

        /// <summary>
        /// 从"Action.字段"形式的响应内容读出响应对象
        /// </summary>
        public abstract T GetResponse(UnmarshallerContext unmarshallerContext);
    }
}
