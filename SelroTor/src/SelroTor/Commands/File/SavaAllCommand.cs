/*
 * Saves every open document and stays enabled only while at least one of them is modified. It
 * watches IsModified on each item of the dock manager's document collection and, on any change,
 * recomputes CanSave from the whole collection.
 */
using System.Linq;
using System.Linq.Expressions;
using CommunityToolkit.Mvvm.Input;
using PropertyChainObserver;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;
using MoreLinq;

namespace SelroTor.Commands.File
{

    [RegisterAsCommand(Key = "SaveAll",Shortcut = "Ctrl+Shift+S")]
    public partial class SavaAllCommand : CommandBase
    {
        private readonly IDockManager _dockManager;

        public SavaAllCommand(IDockManager dockManager)
        {
            _dockManager = dockManager;

            dockManager.Documents.ObserveCollectionItemProperty(x => x.IsModified, () =>
            {
                CanSave = dockManager.Documents.Any(d => d.IsModified) ;
                // The generated ExecuteCommand reads CanSave through its CanExecute setting, so it
                // has to be told to re-query after CanSave changes.
                ExecuteCommand?.NotifyCanExecuteChanged();
            });
        }

        public bool CanSave { get; set; }

        [RelayCommand(CanExecute = nameof(CanSave))]
        public override void Execute(object parameter = null)
        {
            _dockManager.SaveAll();

            // 保存后清除修改标识
            _dockManager.Documents.Where(x => x.IsModified).ForEach(x => x.Save());
        }
    }
}
