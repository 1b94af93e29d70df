/*
 * Turns an access key pair into IoT token credentials by calling the RamAuth action of the Aliyun
 * Acs SDK. The call runs in the constructor. The result is held in a dictionary that DoAuthHandler
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Reader;
using Aliyun.Acs.Core.Transform;
using Aliyun.Acs.Core.Utils;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.auth.handler.ram;
using iotxashttp2netsdk.iot.exception;
using Aliyun.Acs.Core.Profile;
using NLog;

namespace iotxashttp2netsdk.iot.auth.handler
{
    public class AccessKeyAuthHandler : IAuthHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static readonly string PRODUCT = "iot";

        private Dictionary<string, string> accesskeyParams;

        public AccessKeyAuthHandler(Dictionary<string, string> authParams)
        {
            AuthHandler(authParams);
        }

        /// <summary>
        /// Each of the four dictionary lookups throws KeyNotFoundException if the caller left that
        /// key out. The auth type is added first, so it is present even when the remote call fails.
        /// </summary>
        private void AuthHandler(Dictionary<string, string> authParams)
        {
            accesskeyParams = new Dictionary<string, string>();
            accesskeyParams.Add(Constraint.AUTH_TYPE, Constraint.AUTH_TYPE_ACCESS_KEY);
            string accessKeyId = authParams[Constraint.PARAM_ACCESS_KEY];
            string accessKeySecret = authParams[Constraint.PARAM_ACCESS_SECRET];
            string regionId = authParams[Constraint.REGION_ID];
            string domain = authParams[Constraint.DOMAIN];

            // Registers PRODUCT + "." + regionId + domain (e.g. iot.cn-shanghai.aliyuncs.com) as
            // the endpoint host for this product and region, so the RamAuth call resolves to it.
            DefaultProfile.AddEndpoint(regionId, regionId, PRODUCT, PRODUCT + "." + regionId + domain);
            // The profile's region id selects the endpoint that was just registered.
            IClientProfile profile = DefaultProfile.GetProfile(regionId, accessKeyId, accessKeySecret);
            IAcsClient client = new DefaultAcsClient(profile);
            // Stays null when the call throws. The exception is logged rather than rethrown, so
            // constructing the handler never fails because of the network.
            RamAuthResponse ramAuthResponse = null;
            try
            {
                RamAuthRequest request = new RamAuthRequest("Iot", "2017-04-20", "RamAuth", "iot"); 
                ramAuthResponse = client.GetAcsResponse(request);
            }
            catch (Exception e)
            {
                logger.Error("get ram error:{}", e);
            }

            if (ramAuthResponse == null)
            {
                // After a failed call the returned parameters hold only the auth type, with no
                // token or IoT id. Callers have to look for PARAM_IOT_TOKEN to tell whether
                // authentication succeeded.
                return;
            }

            accesskeyParams.Add(Constraint.PARAM_IOT_TOKEN, ramAuthResponse.IotToken);
            accesskeyParams.Add(Constraint.PARAM_IOT_ID, ramAuthResponse.IotId);
        }

        public Dictionary<string, string> DoAuthHandler()
        {
            return accesskeyParams;
        }
    }
}
