/*
 * Callback type that receives the Http2Response returned for a subscribe request.
 */
namespace iotxashttp2netsdk.iot.message 
{
    public delegate void SubscribeDelegate(callback.Http2Response http2Response);
}
