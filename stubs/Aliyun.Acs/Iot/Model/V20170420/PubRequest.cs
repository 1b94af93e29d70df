// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Transform;

namespace Aliyun.Acs.Iot.Model.V20170420
{
    /// <summary>
    /// Pub: 向设备的topic发布消息 (MessageContent为base64)
    /// </summary>
    public class PubRequest : RpcAcsRequest<PubResponse>
    {
        public PubRequest() : base("Iot", "2017-04-20", "Pub", "iot")
        {
        }

        public string ProductKey
        {
            get { return QueryParameters.TryGetValue("ProductKey", out string value) ? value : null; }
            set { QueryParameters["ProductKey"] = value; }
        }

        public string TopicFullName
        {
            set { QueryParameters["TopicFullName"] = value; }
        }

        public string MessageContent
        {
            set { QueryParameters["MessageContent"] = value; }
        }

        public int Qos
        {
            set { QueryParameters["Qos"] = value.ToString(); }
        }

        /// <summary>
        /// Reads only Pub.Success and Pub.ErrorMessage; the library's unmarshaller also fills
        /// RequestId and the other response fields.
        /// </summary>
        public override PubResponse GetResponse(UnmarshallerContext unmarshallerContext)
        {
            PubResponse response = new PubResponse();
            response.Success = unmarshallerContext.BooleanValue("Pub.Success");
            response.ErrorMessage = unmarshallerContext.StringValue("Pub.ErrorMessage");
            return response;
        }
    }
}
