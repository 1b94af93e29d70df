/*
 * Picks the credential handler that matches the auth type in a profile's parameters.
 */
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.exception;

namespace iotxashttp2netsdk.iot.auth.handler
{
    public class AuthHandlerFactory
    {

        /// <summary>
        /// Throws KeyNotFoundException if AuthParams has no AUTH_TYPE entry. An unknown type throws
        /// IotClientException with the type in its message. Each handler does its work when
        /// constructed, so the AccessKey case makes a network call here.
        /// </summary>
        public static IAuthHandler GetAuthHandler(Profile profile) 
        {

            var authParams = profile.AuthParams;
            string authType = authParams[Constraint.AUTH_TYPE];

            switch (authType) 
            {
                case Constraint.AUTH_TYPE_APP_KEY:
                    return new AppKeyAuthHandler(authParams);
                case Constraint.AUTH_TYPE_DEVICE_NAME:
                    return new DeviceAuthHandler(authParams);
                case Constraint.AUTH_TYPE_ACCESS_KEY:
                    return new AccessKeyAuthHandler(authParams);
                default :
                    throw new IotClientException("unsupported auth type: " + authType);
            }
        }

    }
}
