/*
 * Callback type that receives the Http2Response returned for an unsubscribe request.
 */
namespace iotxashttp2netsdk.iot.message
{
    public delegate void UnSubscribeDelegate(callback.Http2Response http2Response);
}
