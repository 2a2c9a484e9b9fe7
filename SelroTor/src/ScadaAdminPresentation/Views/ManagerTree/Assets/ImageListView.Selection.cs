using System.Windows.Controls;
using SelroTor.ViewModels.Managers;

namespace ScadaAdminPresentation.Views.ManagerTree.Assets;

public partial class ImageListView
{
    /// <summary>
    /// Outside batch mode the row selected in the list is the selection; in batch mode the check
    /// boxes make it.
    /// </summary>
    private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is ImageListViewModel model && !model.BatchMode)
        {
            model.SelectedItems = ((ListBox)sender).SelectedItems.Cast<object>().ToList();
        }
    }
}
