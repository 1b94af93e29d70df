/*
 * Describes the RamAuth remote call and maps its reply into a RamAuthResponse.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Transform;

namespace iotxashttp2netsdk.iot.auth.handler.ram
{
    public class RamAuthRequest : RpcAcsRequest<RamAuthResponse>
    {
        public RamAuthRequest(string product, string version, string action, string locationProduct) : base(product, version, action, locationProduct)
        {
        }
    
        /// <summary>
        /// Each field is read from a "RamAuth."-prefixed key in the unmarshalled reply. If the
        /// reply has no Success field it reads as false, and a missing ValidDuration reads as 0.
        /// Missing string fields are passed through as whatever StringValue returns.
        /// </summary>
        public override RamAuthResponse GetResponse(UnmarshallerContext unmarshallerContext)
        {
            RamAuthResponse response = new RamAuthResponse();
            response.RequestId = unmarshallerContext.StringValue("RamAuth.RequestId");
            response.Success = unmarshallerContext.BooleanValue("RamAuth.Success").GetValueOrDefault();
            response.ErrorMessage = unmarshallerContext.StringValue("RamAuth.ErrorMessage");
            response.IotToken = unmarshallerContext.StringValue("RamAuth.IotToken");
            response.ValidDuration = unmarshallerContext.LongValue("RamAuth.ValidDuration").GetValueOrDefault();
            response.IotId = unmarshallerContext.StringValue("RamAuth.IotId");
            return response;
        }
        
    }
}
