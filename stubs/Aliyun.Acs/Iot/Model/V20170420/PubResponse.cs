// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using Aliyun.Acs.Core;

namespace Aliyun.Acs.Iot.Model.V20170420
{
    public class PubResponse : AcsResponse
    {
        public bool? Success { get; set; }

        public string ErrorMessage { get; set; }
    }
}
