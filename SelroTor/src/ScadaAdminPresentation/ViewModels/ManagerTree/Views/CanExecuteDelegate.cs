/*
 * Delegate type that checks a ViewNode and returns a success flag with an error message.
 */
using System;

namespace ScadaAdminPresentation.ViewModels.ManagerTree.Views {
    public delegate (bool IsSucceed, String ErrorMessage) CanExecuteDelegate(Models.ViewNode data);
}
