/*
 * Names the kind of a request: None, Ask or Gift.
 */
namespace Lanronix.Facebook
{
    public enum RequestType
    {
        None,
        Ask,
        Gift
    }
}
