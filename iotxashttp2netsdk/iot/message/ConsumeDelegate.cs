/*
 * Delegate that takes a consumed message and returns the ConsumeAction chosen for it.
 */
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.callback;

namespace iotxashttp2netsdk.iot.message
{
    public delegate ConsumeAction ConsumeDelegate(Http2ConsumeMessage http2ConsumeMessage);
}
