/*
 * Lists the kinds of social dialog; AppRequest is the only one.
 */
namespace Bejeweled
{
    public enum SocialDialogType
    {
        AppRequest
    }
}
