/*
 * Delegate type for a parameterless disconnect callback that returns a boolean result.
 */
namespace iotxashttp2netsdk.iot.client
{
    public delegate bool DelegateDisconnectionHandler();
}
