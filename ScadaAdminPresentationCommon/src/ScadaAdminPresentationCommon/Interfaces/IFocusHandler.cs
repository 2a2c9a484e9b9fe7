/*
 * Declares TryFocus, which receives a string naming the focus target.
 */
namespace ScadaAdminPresentationCommon.Interfaces
{
    public interface IFocusHandler
    {
        void TryFocus(string target);
    }
}
