/*
 * Builds app-key credentials by signing a small random value with the app secret using HMAC-MD5.
 * The constructor does the work, and DoAuthHandler returns the finished parameter set.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Aliyun.Acs.Core.Utils;
using iotxashttp2netsdk.iot.auth.common;

namespace iotxashttp2netsdk.iot.auth.handler
{
    public class AppKeyAuthHandler : IAuthHandler
    {
        private Dictionary<string, string> appKeyParams;

        private const string PARAM_SIGN_METHOD = "param-sign-method";

        private const string HMAC_MD5 = "MD5";

        public AppKeyAuthHandler(Dictionary<string, string> authParams)
        {
            AuthHandler(authParams);
        }

        private void AuthHandler(Dictionary<string, string> authParams)
        {
            appKeyParams = new Dictionary<string, string>();
            // Every caller parameter is copied across. Dictionary.Add throws if authParams already
            // holds the sign, random or sign-method key added below.
            foreach (var kvp in authParams)
            {
                appKeyParams.Add(kvp.Key, kvp.Value);
            }
            string appSecret = authParams[Constraint.PARAM_APP_SECRET];

            // Next(20) gives a value from 0 to 19, so for example 7 yields content "random=7".
            string random = Convert.ToString(new Random().Next(20));
            string content = "random=" + random;

            byte[] sKey = Encoding.UTF8.GetBytes(appSecret);
            byte[] contentData = Encoding.UTF8.GetBytes(content);
            HMACMD5 hmac = new HMACMD5(sKey);
            byte[] digest = hmac.ComputeHash(contentData);

            // Each digest byte becomes two lowercase hex digits, so the 16-byte MD5 digest gives a
            // 32-character sign.
            StringBuilder stringBuilder = new StringBuilder(digest.Length * 2);
            foreach(byte b in digest)
                stringBuilder.AppendFormat("{0:x2}", b);

            string sign = stringBuilder.ToString();
            appKeyParams.Add(Constraint.PARAM_SIGN, sign);
            appKeyParams.Add(Constraint.PARAM_RANDOM, random);
            appKeyParams.Add(PARAM_SIGN_METHOD, HMAC_MD5);

            // The secret is removed, so only the sign and random value leave this handler.
            appKeyParams.Remove(Constraint.PARAM_APP_SECRET);
        }

        public Dictionary<string, string> DoAuthHandler()
        {
            return appKeyParams;
        }

    }
}
