/*
 * Callback type that receives the Http2Response produced by acknowledging a message.
 */
namespace iotxashttp2netsdk.iot.message
{
    public delegate void AckDelegate(callback.Http2Response http2Response);
}
