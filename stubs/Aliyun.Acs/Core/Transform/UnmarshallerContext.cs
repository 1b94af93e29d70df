// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System.Collections.Generic;

namespace Aliyun.Acs.Core.Transform
{
    /// <summary>
    /// 应答内容, 以"Action.字段"为键
    /// </summary>
    public class UnmarshallerContext
    {
        private readonly Dictionary<string, string> values;

        public UnmarshallerContext(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public string StringValue(string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }

        public bool? BooleanValue(string key)
        {
            return bool.TryParse(StringValue(key), out bool value) ? value : (bool?)null;
        }

        public long? LongValue(string key)
        {
            return long.TryParse(StringValue(key), out long value) ? value : (long?)null;
        }
    }
}
