// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Aliyun.Acs.Core.Reader
{
    public static class JsonReader
    {
        /// <summary>
        /// 把JSON对象展开为"prefix.字段"(嵌套对象"prefix.a.b")的键值; 不是JSON时为空
        /// </summary>
        public static Dictionary<string, string> Read(string json, string prefix)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            try
            {
                Flatten(JToken.Parse(json), prefix, values);
            }
            catch (JsonException)
            {
            }
            return values;
        }

        private static void Flatten(JToken token, string path, Dictionary<string, string> values)
        {
            // Arrays are dropped here, unlike the library's reader, which writes each element
            // under prefix[i] plus a prefix.Length entry.
            if (token is JObject jObject)
            {
                foreach (JProperty property in jObject.Properties())
                {
                    Flatten(property.Value, path + "." + property.Name, values);
                }
            }
            else if (token is JValue jValue)
            {
                values[path] = jValue.Value == null ? null : System.Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
