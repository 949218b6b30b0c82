/*
 * Lists the supported social networks; Facebook is the only one.
 */
namespace Bejeweled
{
    public enum SocialNetwork
    {
        Facebook
    }
}
