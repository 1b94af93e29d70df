/*
 * Declares an empty public class whose constructor does nothing.
 */
namespace iotxashttp2netsdk
{
    public class MyClass
    {
        public MyClass() {
        }
    }
}
