/*
 * Exposes a read-only Title string that a view model supplies.
 */
namespace ScadaAdminPresentation.ViewModels.Interfaces
{
    public interface ITitleVM
    {
        string Title { get; }
    }
}
