/*
 * Wraps one docked pane's content for the layout. The constructor turns WPF elements, WinForms
 * forms and WinForms controls into one WPF-hostable object. When the hosted child is an
 * IChildForm, it follows that form's Modified flag. DisplayTitle adds a " *" marker while the pane
 * is modified, and Save sends the save to the WinForms form or to a known WPF view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Scada.Admin.Interfaces;
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using XvisualCommon.Interfaces;
using SelroTor.ViewModels.SystemConfig;

namespace SelroTor.ViewModels;

/// <summary>
/// PaneViewModel
/// </summary>
public partial class PaneViewModel : ObservableObject, IXvisualView
{
    #region 字段

    [ObservableProperty]
    private object? _control;

    [ObservableProperty]
    private bool _isSelected = false;

    [ObservableProperty]
    private bool _isActive = false;

    [ObservableProperty]
    private bool _isModified = false;

    [ObservableProperty]
    private string _title = "";

    [ObservableProperty]
    private string _contentId = "";
    #endregion

    #region 初始化
    /// <summary>
    /// Initializes a new instance of the PaneViewModel class.
    /// </summary>
    public PaneViewModel(object control)
    {
        // WindowsFormsHost is itself a UIElement, so a host that was passed in is kept as it is
        // and is still checked for an IChildForm below.
        if (control is System.Windows.UIElement)
        {
            _control = control;
        }
        else if (control is System.Windows.Forms.Form)
        {
            var host = new WindowsFormsHost();
            var form = control as System.Windows.Forms.Form;
            // A top-level form cannot be placed inside another control, so it is made a borderless
            // child before hosting.
            form.TopLevel = false;
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            host.Child = form;
            _control = host;
        }
        else if (control is System.Windows.Forms.Control)
        {
            var host = new WindowsFormsHost();
            host.Child = control as System.Windows.Forms.Control;
            _control = host;
        }
        else
        {
            _control = null;
        }
        // Anything that is neither a WPF element nor a WinForms control leaves Control null and
        // skips this setup.
        if (_control != null)
        {
            if (_control is WindowsFormsHost host)
            {
                if (host.Child is IChildForm childForm)
                {
                    if (childForm.ChildFormTag == null)
                        childForm.ChildFormTag = new ChildFormTag();

                    View = childForm;
                    IsModified = View.ChildFormTag.Modified;
                    // Keeps IsModified in step with the form for as long as the pane exists.
                    View.ChildFormTag.ModifiedChanged += (_, _) => IsModified = View.ChildFormTag.Modified;
                }
            }
            if (_control is UserControl userControl)
            {
                ControlWPF = userControl;

            }
        }
        
    }
    #endregion

    #region 对外接口

    public System.Windows.Media.ImageSource? IconSource { get; set; }
    public string DisplayTitle 
    {
        get
        {
            if (IsModified)
            {
                // For example, Title "Main" while modified displays as "Main *".
                return Title + " *";
            }
            else
            {
                return Title;
            }

        }
    }

    public IChildForm View { get; set; }
    public UserControl ControlWPF { get; set; }
    public object ControlViewModel => ControlWPF?.DataContext;

    public void Save()
    {
        // WinForms panes save through their IChildForm; the WPF path runs only when there is no
        // such form.
        View?.Save();
        if (View == null && ControlViewModel != null) SaveWPF();
    }
    public void SetIsModified_WPF(bool isModified)
    {
        IsModified = isModified;
    }
    private void SaveWPF()
    {
        if(ControlViewModel is UserControlGridViewModel userControlGridViewModel)
        {
            // Only these two view model types are saved; any other DataContext is left alone.
            userControlGridViewModel.SubmitUserData(false);
        }
        else if (ControlViewModel is RolesManagerViewModel rolesManagerViewModel)
        {
            rolesManagerViewModel.SubmitUserData(false);
        }
    }
    public EventHandler CloseAction { get; set; }

    #endregion

    #region 内部方法

    /// <summary>
    /// DisplayTitle is computed, so it has to be raised by hand whenever either of its inputs
    /// changes.
    /// </summary>
    partial void OnTitleChanged(string value)
    {
        OnPropertyChanged(nameof(DisplayTitle));
    }

    partial void OnIsModifiedChanged(bool value)
    {
        OnPropertyChanged(nameof(DisplayTitle));
    }
    #endregion
}
