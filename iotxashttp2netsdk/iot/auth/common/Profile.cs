using System.Collections.Generic;
using iotxashttp2netsdk.iot.exception;
using iotxashttp2netsdk.iot.helper;

namespace iotxashttp2netsdk.iot.auth.common
{
    /// <summary>
    /// Connection and credential settings. Each Get...AuthParams replaces AuthParams and sets
    /// IsMultiConnection.
    /// </summary>
    public class Profile
    {
        public string Url { get; set; }

        public string ProductKey { get; set; }

        public string DeviceName { get; set; }

        public string DeviceSecret { get; set; }

        public string ClientId { get; set; }

        public string AppKey { get; set; }

        public string AppSecret { get; set; }
        
        public string RegionId { get; set; }
        
        public string AccessKey { get; set; }
        
        public string AccessSecret { get; set; }
        
        public string Domain { get; set; }

        public bool CleanSession { get; set; }

        public int RetryIntervalTime { get; set; }

        /*重试次数*/
        public int RetryPubCount { get; set; }

        public Dictionary<string, string> AuthParams { get; set; }

        public bool IsMultiConnection { get; private set; }

        /// <summary>
        /// App key sign-in allows multiple connections; the two values are checked with
        /// RequireNotNullOrEmpty before use.
        /// </summary>
        public Dictionary<string, string> GetAppKeyAuthParams()
        {

            ArgumentHelper.RequireNotNullOrEmpty(AppKey, "AppKey");
            ArgumentHelper.RequireNotNullOrEmpty(AppSecret, "AppSecret");
            AuthParams = new Dictionary<string, string>();

            AuthParams.Add("name", "appkey");
            AuthParams.Add("param-app-key", AppKey);
            AuthParams.Add("appSecret", AppSecret);
            IsMultiConnection = true;
            return AuthParams;
        }

        /// <summary>
        /// Access key sign-in needs all four values and allows multiple connections.
        /// </summary>
        public Dictionary<string, string> GetAccessKeyAuthParams()
        {

            ArgumentHelper.RequireNotNullOrEmpty(AccessKey, "AccessKey");
            ArgumentHelper.RequireNotNullOrEmpty(AccessSecret, "AccessSecret");
            ArgumentHelper.RequireNotNullOrEmpty(RegionId, "RegionId");
            ArgumentHelper.RequireNotNullOrEmpty(Domain, "Domain");

            AuthParams = new Dictionary<string, string>();

            AuthParams.Add("name", "aliyunak");
            AuthParams.Add("accessKey", AccessKey);
            AuthParams.Add("accessSecret", AccessSecret);
            AuthParams.Add("regionId", RegionId);
            AuthParams.Add("domain", Domain);
            IsMultiConnection = true;
            return AuthParams;
        }


        /// <summary>
        /// Device sign-in uses a single connection, so IsMultiConnection is false.
        /// </summary>
        public Dictionary<string, string> GetDeviceAuthParams()
        {
            ArgumentHelper.RequireNotNullOrEmpty(ProductKey, "ProductKey");
            ArgumentHelper.RequireNotNullOrEmpty(DeviceName, "DeviceName");
            ArgumentHelper.RequireNotNullOrEmpty(DeviceSecret, "DeviceSecret");
            ArgumentHelper.RequireNotNullOrEmpty(ClientId, "ClientId");

            AuthParams = new Dictionary<string, string>();

            AuthParams.Add("name", "devicename");
            AuthParams.Add("param-product-key", ProductKey);
            AuthParams.Add("param-device-name", DeviceName);
            AuthParams.Add("deviceSecret", DeviceSecret);
            AuthParams.Add("param-client-id", ClientId);
            IsMultiConnection = false;
            return AuthParams;
        }


    }
}
