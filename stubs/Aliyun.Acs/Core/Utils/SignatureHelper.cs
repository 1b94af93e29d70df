// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.Acs.Core.Utils
{
    /// <summary>
    /// RPC签名v1: 参数按名排序、百分号编码后以&amp;连接, 对"GET&amp;%2F&amp;"加其编码做HMAC-SHA1
    /// </summary>
    public static class SignatureHelper
    {
        public static string SignedQuery(SortedDictionary<string, string> parameters, string accessSecret)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                pairs.Add(PercentEncode(parameter.Key) + "=" + PercentEncode(parameter.Value));
            }
            string canonicalized = string.Join("&", pairs);
            string stringToSign = "GET&" + PercentEncode("/") + "&" + PercentEncode(canonicalized);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(accessSecret + "&")))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
                return canonicalized + "&Signature=" + PercentEncode(signature);
            }
        }

        /// <summary>
        /// RFC 3986: 除 A-Za-z0-9-_.~ 外都编码为%XX
        /// </summary>
        public static string PercentEncode(string value)
        {
            StringBuilder encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    encoded.Append(c);
                }
                else
                {
                    encoded.Append('%').Append(b.ToString("X2"));
                }
            }
            return encoded.ToString();
        }
    }
}
