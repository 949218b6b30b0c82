/*
 * Lists the two social login actions, logging in and out.
 */
namespace Bejeweled
{
    public enum SocialLoginType
    {
        LogIn,
        LogOut
    }
}
