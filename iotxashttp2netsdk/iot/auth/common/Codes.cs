/*
 * Holds the response code string that counts as success.
 */
namespace iotxashttp2netsdk.iot.auth.common
{
    public class Codes
    {

        public Codes()
        {
        }

        public static string Success = "200";
    }
}
