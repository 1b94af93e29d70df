/*
 * Plain data holder for a message's payload, type, topic, timestamp and id; its properties carry
 * no logic.
 */
using System;

namespace aliyServerApi
{
    public  class NodeMessage
    {
        public string payload
        {
            get; set;
        }
        public string messagetype
        {
            get; set;
        }
        public string topic
        {
            get; set;
        }
        public UInt64 timestamp
        {
            get; set;
        }
        public UInt64 messageid
        {
            get; set;
        }
    }
}
