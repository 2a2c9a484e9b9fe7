/*
 * Shows the start page through the dock manager, keyed by FrmStartPage.PageID and given a
 * localized title.
 */
using CommunityToolkit.Mvvm.Input;
using DryIoc;
using Scada.Admin.App.Forms;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Interfaces;
using XvisualCommon.Language;


namespace SelroTor.Commands
{
    [RegisterAsCommand(Key = "StartPage")]
    internal partial class ShowStartPageCommand : CommandBase, IXvisualCommand
    {
        private readonly IDockManager _dockProvider;
        private readonly IContainer _container;
        private readonly ILanguageManager _languageManager;

        public ShowStartPageCommand(IDockManager dockProvider, IContainer container, ILanguageManager languageManager)
        {
            _dockProvider = dockProvider;
            _container = container;
            _languageManager = languageManager;
        }

        [RelayCommand]
        public override void Execute(object parameter = null)
        {


            // The form is resolved inside a lambda, so the container is asked for a FrmStartPage
            // only when the dock manager calls the factory. The title comes from the SelroTor
            // section under the key StartPageTitle.
            _dockProvider.SwitchOrActiveWinform<FrmStartPage>(FrmStartPage.PageID, () => _container.Resolve<FrmStartPage>(), _languageManager["SelroTor", "StartPageTitle"]);
        }
    }
}
