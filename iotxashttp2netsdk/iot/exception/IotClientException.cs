/*
 * Signals a client-side error such as an unsupported auth type.
 */
using System;

namespace iotxashttp2netsdk.iot.exception
{
    public class IotClientException : Exception {

    public IotClientException () {}

    public IotClientException (String message) : base (message) {}

}


}
