/*
 * The whole computation runs in the constructor, so the timestamp is fixed when the handler is
 * created. The output is a copy of the input params plus the timestamp, the sign method and a
 * lowercase hex sign, with the device secret dropped. The caller's dictionary keeps the secret.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Aliyun.Acs.Core.Utils;
using iotxashttp2netsdk.iot.auth.common;

namespace iotxashttp2netsdk.iot.auth.handler
{
    /// <summary>
    /// Builds device sign-in params: an HMAC-MD5 over the client id, device name, product key and a
    /// timestamp in milliseconds.
    /// </summary>
    public class DeviceAuthHandler : IAuthHandler
    {
        /// <summary>
        /// The UTC epoch makes the timestamp Unix time in milliseconds, whatever the local time
        /// zone.
        /// </summary>
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private Dictionary<string, string> deviceParams;

        private const string PARAM_TIMESTAMP = "param-timestamp";
        private const string PARAM_SIGN_METHOD = "param-sign-method";
        private const string PARAM_SIGN = "param-sign";
        private const string HMAC_MD5 = "hmacmd5";

        public DeviceAuthHandler(Dictionary<string, string> authParams)
        {
            AuthHandler(authParams);
        }

        private void AuthHandler(Dictionary<string, string> authParams)
        {
            deviceParams = new Dictionary<string, string>();
            // Add throws on a duplicate key, so authParams must not already hold param-timestamp,
            // param-sign-method or param-sign.
            foreach (var kvp in authParams)
                deviceParams.Add(kvp.Key, kvp.Value);
 
            // generator sign content
            string timestamp = Convert.ToString((long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds);
            // The indexer throws KeyNotFoundException for a missing key;
            // Profile.GetDeviceAuthParams adds all four.
            string productKey = authParams[Constraint.PARAM_PRODUCT_KEY];
            string deviceName = authParams[Constraint.PARAM_DEVICE_NAME];
            string clientId = authParams[Constraint.PARAM_CLIENT_ID];
            string deviceSecret = authParams[Constraint.PARAM_DEVICE_SECRET];

            // generator content
            string content = "clientId"+clientId+"deviceName"+deviceName+"productKey"+productKey+"timestamp"+timestamp;

            deviceParams.Add(PARAM_TIMESTAMP, timestamp);
            deviceParams.Add(PARAM_SIGN_METHOD, HMAC_MD5);
            byte[] sKey = Encoding.UTF8.GetBytes(deviceSecret);
            // Each field name is followed by its value. For example, c1, d1, p1 and 1000 give
            // "clientIdc1deviceNamed1productKeyp1timestamp1000".
            byte[] contentData = Encoding.UTF8.GetBytes(content);
            HMACMD5 hmac = new HMACMD5(sKey);
            byte[] digest = hmac.ComputeHash(contentData);

            // Each of the 16 MD5 digest bytes becomes two lowercase hex digits, which makes a
            // 32-character sign.
            StringBuilder stringBuilder = new StringBuilder(digest.Length * 2);
            foreach(byte b in digest)
                stringBuilder.AppendFormat("{0:x2}", b);

            string sign = stringBuilder.ToString();
            deviceParams.Add(PARAM_SIGN, sign);

            // The secret is removed only after the sign has been computed from it.
            deviceParams.Remove(Constraint.PARAM_DEVICE_SECRET);
        }

        public Dictionary<string, string> DoAuthHandler()
        {
            // The same dictionary instance comes back on each call, so a caller's changes show in
            // later calls.
            return deviceParams;
        }
    }
}
