using System;

namespace iotxashttp2netsdk.iot.retry
{

    /// <summary>
    /// 重试设置
    /// </summary>
    public class Retry
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public Retry(string topic, TimeSpan intervalTime, int retryCount)
        {
            // The values are stored as given; a zero or negative RetryCount means the retry loop
            // never runs.
            this.Topic = topic;
            this.IntervalTime = intervalTime;
            this.RetryCount = retryCount;
        }

        /// <summary>
        /// Topic
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// 间隔时间
        /// </summary>
        public TimeSpan IntervalTime { get; set; }

        /// <summary>
        /// 重试次数
        /// </summary>
        public int RetryCount { get; set; }
    }
}
