/*
 * Holds the fields of a RamAuth reply: the IoT token and id, its validity period and the success
 * status.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Transform;


namespace iotxashttp2netsdk.iot.auth.handler.ram
{
    public class RamAuthResponse : AcsResponse
    {
        public string RequestId { get; set; }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public string IotToken { get; set; }

        public long ValidDuration { get; set; }

        public string IotId { get; set; }



        public RamAuthResponse()
        {
        }

    }

}
