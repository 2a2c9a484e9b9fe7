using System;

namespace ScadaAdminPresentation.ViewModels.ManagerTree.Views {
    // Reports whether an operation may run on the node, with a message.
    public delegate (bool isOk, String message) CanExecuteDelegate(Models.ViewNode data);
}
