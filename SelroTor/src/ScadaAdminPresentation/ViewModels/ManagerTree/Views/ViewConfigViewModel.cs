/*
 * Drives a dialog for creating or editing a view or folder node. The constructor picks a localized
 * title from the new flag and node type, subscribes to the node's property changes, then runs the
 * validator once so CanSave and ErrorInfo match the initial state. Save sets Result and raises
 * CloseEvent, Cancel only raises it, and both unsubscribe from the node.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.ViewModels.Interfaces;
using System;
using SelroTor.ViewModels;

namespace ScadaAdminPresentation.ViewModels.ManagerTree.Views;

public partial class ViewConfigViewModel : ViewModelBase, ICloseEventVM, ITitleVM
{
    private CanExecuteDelegate _canExecute;

    [ObservableProperty]
    private ViewNode _data;

    [ObservableProperty]
    private string _title = "";
    [ObservableProperty]
    private string _errorInfo;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _canSave;

    public ViewConfigViewModel()
    {
        
    }

    public ViewConfigViewModel(ViewNode data, bool @new, CanExecuteDelegate canExecute)
    {
        LoadResourceDictionary("ScadaAdminPresentation.View.ViewConfig");
        Data = data;
        // The keys are looked up in the dictionary loaded above, so that load must come first; any
        // other flag and type pair gives an empty title.
        Title = (@new, data.Type) switch
        {
            (true, Scada.CustomDataExt.Models.ViewMetaType.Folder) => this["CreateFolder"],
            (true, Scada.CustomDataExt.Models.ViewMetaType.View) => this["CreateView"],
            (false, Scada.CustomDataExt.Models.ViewMetaType.View) => this["EditView"],
            (false, Scada.CustomDataExt.Models.ViewMetaType.Folder) => this["EditFolder"],
            _ => "",
        };
        _canExecute = canExecute;
        Data.PropertyChanged += Data_PropertyChanged;

        // The handler ignores its arguments, so a null event is enough to validate before any
        // edit.
        Data_PropertyChanged(this, null);
    }

    /// <summary>
    /// Each node change re-runs the validator; a new CanSave value also refreshes SaveCommand's
    /// enabled state.
    /// </summary>
    private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        (CanSave, ErrorInfo) = _canExecute(Data);
    }

    /// <summary>
    /// Stays false unless Save ran, so the caller can tell a confirm from a cancel.
    /// </summary>
    public bool Result { get; set; }

    [RelayCommand]
    void Cancel()
    {
        CloseEvent?.Invoke(this, EventArgs.Empty);
        // Detaching stops further validation callbacks after the dialog closes.
        Data.PropertyChanged -= Data_PropertyChanged;
    }
    [RelayCommand(CanExecute = nameof(CanSave))]
    void Save()
    {
        Result = true;
        CloseEvent?.Invoke(this, EventArgs.Empty);
        Data.PropertyChanged -= Data_PropertyChanged;
    }

    public event EventHandler CloseEvent;

    public string GetTitle()
    {
        return Title;
    }

}
