/*
 * Declares IResolvable<T>, a generic marker interface with no members.
 */
namespace Bejeweled.Persistence
{
    public interface IResolvable<T>
    {
    }
}
