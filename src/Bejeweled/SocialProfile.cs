/*
 * Carries a social profile's uid and first name as plain fields.
 */
namespace Bejeweled
{
    public struct SocialProfile
    {
        public string uid;
        public string firstName;
    }
}
