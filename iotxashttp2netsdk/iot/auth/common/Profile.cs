/*
 * Holds the settings a client reads before it connects. One of the three Get...AuthParams methods
 * must run before AuthHandlerFactory.GetAuthHandler, because the factory reads AuthParams and its
 * name key. In each method the checks run before the new dictionary is built, so a check that
 * throws leaves the earlier AuthParams and IsMultiConnection as they were.
 */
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

        /// <summary>
        /// The setter is public, so a caller can also assign a dictionary directly; the factory
        /// then needs it to hold the name key.
        /// </summary>
        public Dictionary<string, string> AuthParams { get; set; }

        /// <summary>
        /// Only the Get...AuthParams methods can change this, and it stays false until one of them
        /// runs.
        /// </summary>
        public bool IsMultiConnection { get; private set; }

        /// <summary>
        /// App key sign-in allows multiple connections; the two values are checked with
        /// RequireNotNullOrEmpty before use.
        /// </summary>
        public Dictionary<string, string> GetAppKeyAuthParams()
        {

            ArgumentHelper.RequireNotNullOrEmpty(AppKey, "AppKey");
            ArgumentHelper.RequireNotNullOrEmpty(AppSecret, "AppSecret");
            // Each call builds a new dictionary, so keys from an earlier sign-in type never linger
            // and Add cannot hit a duplicate.
            AuthParams = new Dictionary<string, string>();

            // "appkey" under name makes AuthHandlerFactory pick AppKeyAuthHandler, which signs
            // with the secret and leaves it out of its output.
            AuthParams.Add(Constraint.AUTH_TYPE, Constraint.AUTH_TYPE_APP_KEY);
            AuthParams.Add(Constraint.PARAM_APP_KEY, AppKey);
            AuthParams.Add(Constraint.PARAM_APP_SECRET, AppSecret);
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

            // "aliyunak" makes the factory pick AccessKeyAuthHandler, which passes these four
            // values to the RamAuth call.
            AuthParams.Add(Constraint.AUTH_TYPE, Constraint.AUTH_TYPE_ACCESS_KEY);
            AuthParams.Add(Constraint.PARAM_ACCESS_KEY, AccessKey);
            AuthParams.Add(Constraint.PARAM_ACCESS_SECRET, AccessSecret);
            AuthParams.Add(Constraint.REGION_ID, RegionId);
            AuthParams.Add(Constraint.DOMAIN, Domain);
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
            // ClientId is required because DeviceAuthHandler puts it into the signed content.
            ArgumentHelper.RequireNotNullOrEmpty(ClientId, "ClientId");

            AuthParams = new Dictionary<string, string>();

            // "devicename" selects DeviceAuthHandler. That handler removes the secret only from
            // its own copy, so this AuthParams still holds it.
            AuthParams.Add(Constraint.AUTH_TYPE, Constraint.AUTH_TYPE_DEVICE_NAME);
            AuthParams.Add(Constraint.PARAM_PRODUCT_KEY, ProductKey);
            AuthParams.Add(Constraint.PARAM_DEVICE_NAME, DeviceName);
            AuthParams.Add(Constraint.PARAM_DEVICE_SECRET, DeviceSecret);
            AuthParams.Add(Constraint.PARAM_CLIENT_ID, ClientId);
            IsMultiConnection = false;
            return AuthParams;
        }


    }
}
