/*
 * Holds the string constants that link the profile's param dictionaries to the auth handlers.
 * AuthHandlerFactory switches on the value stored under AUTH_TYPE, and each handler reads its
 * inputs and writes its outputs under these keys.
 */
namespace iotxashttp2netsdk.iot.auth.common
{
    /// <summary>
    /// Key names and sign-in types of the auth params, as Profile and the handlers use them.
    /// </summary>
    public class Constraint
    {

        /// <summary>
        /// AuthHandlerFactory picks a handler from the value under this key, which must be one of
        /// the three AUTH_TYPE_ values here; any other value throws.
        /// </summary>
        public const string AUTH_TYPE = "name";
        public const string AUTH_TYPE_APP_KEY = "appkey";
        /// <summary>
        /// The handlers read this key and deviceSecret to compute the sign, then remove them from
        /// their own copies.
        /// </summary>
        public const string PARAM_APP_SECRET = "appSecret";
        public const string AUTH_TYPE_DEVICE_NAME = "devicename";
        public const string PARAM_PRODUCT_KEY = "param-product-key";
        public const string PARAM_DEVICE_NAME = "param-device-name";
        public const string PARAM_DEVICE_SECRET = "deviceSecret";
        public const string PARAM_CLIENT_ID = "param-client-id";
        public const string AUTH_TYPE_ACCESS_KEY = "aliyunak";
        /// <summary>
        /// AccessKeyAuthHandler adds this key and PARAM_IOT_ID only when the RamAuth call returns a
        /// response.
        /// </summary>
        public const string PARAM_IOT_TOKEN = "param-token";
        public const string PARAM_IOT_ID = "param-iot-id"; 
        public const string PARAM_ACCESS_KEY = "accessKey";
        public const string PARAM_ACCESS_SECRET = "accessSecret";
        public const string PARAM_STS_TOKEN = "stsToken";
        public const string PARAM_ALIYUNCS_HOST = "aliyuncs-host";
        public const string REGION_ID = "regionId";
        public const string DOMAIN = "domain";
        public const string PARAM_SIGN = "param-sign";
        public const string PARAM_RANDOM = "param-random";

        public const string PARAM_APP_KEY = "param-app-key";
    }
}
