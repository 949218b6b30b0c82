/*
 * Lets callers check for, and then show, a button's FUE for the given triggers.
 */
namespace Bejeweled.FUE
{
    public interface IFUEController
    {
        bool ShouldShowButtonFUE(FUETrigger[] triggers);
        void ShowButtonFUE(FUETrigger[] triggers);
    }
}
