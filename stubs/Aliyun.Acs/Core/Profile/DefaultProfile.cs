// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System.Collections.Generic;

namespace Aliyun.Acs.Core.Profile
{
    /// <summary>
    /// 地域与访问密钥; 登记的endpoint按(地域, 产品)查找, 没有登记时为"产品.地域.aliyuncs.com"
    /// </summary>
    public class DefaultProfile : IClientProfile
    {
        private static readonly Dictionary<string, string> endpoints = new Dictionary<string, string>();

        private DefaultProfile(string regionId, string accessKeyId, string accessSecret)
        {
            RegionId = regionId;
            AccessKeyId = accessKeyId;
            AccessSecret = accessSecret;
        }

        public string RegionId { get; }

        public string AccessKeyId { get; }

        public string AccessSecret { get; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string accessSecret)
        {
            return new DefaultProfile(regionId, accessKeyId, accessSecret);
        }

        /// <param name="domain">endpoint主机, 如 iot.cn-shanghai.aliyuncs.com</param>
        public static void AddEndpoint(string endpointName, string regionId, string product, string domain)
        {
            lock (endpoints)
            {
                endpoints[Key(regionId, product)] = domain;
            }
        }

        internal static string GetEndpoint(string regionId, string product)
        {
            lock (endpoints)
            {
                return endpoints.TryGetValue(Key(regionId, product), out string domain) ? domain : product.ToLowerInvariant() + "." + regionId + ".aliyuncs.com";
            }
        }

        private static string Key(string regionId, string product)
        {
            return regionId + "/" + product.ToLowerInvariant();
        }
    }
}
