/*
 * Callback type that receives the Http2Response returned for a publish request.
 */
namespace iotxashttp2netsdk.iot.message
{
    public delegate void PublishDelegate(callback.Http2Response http2Response);
}
