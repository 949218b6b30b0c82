/*
 * Enumerates the outcomes a request can report, None through Failed.
 */
namespace Lanronix.Facebook
{
    public enum RequestErrorType
    {
        None,
        Restricted,
        GiftingInProgress,
        UserCanceled,
        Failed
    }
}
