using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Scada.Admin.App;
using Scada.Admin.App.Code;
using Scada.Admin.App.Forms;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using ScadaAdminPresentation;
using Scada.Log;
using Scada.Lang;
using DryIoc;
using ScadaMapping;
using Scada.Admin.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using Scada.Forms;

using Prism.Navigation.Regions;

using SelroTor.Views;

using SelroTor.ViewModels;
using Prism.DryIoc;
using SelroTor.Behaviors;
using XvisualCommon.Providers;
using XvisualCommon.Language;
using SelroTor.ViewModels.ApplicationOptionNode;
using SelroTor;
using SelroTor.Infrastructure;

using Prism.Container.DryIoc;

using XvisualCommon.Misc;

using XvisualCommon.AOP.LoadingAOP;

using XvisualControls.Controls;
using SelroTor.Views.ApplicationOptionNode;
using XvisualCommon.Utils;
using SelroTor.Commands.ViewModel;
using AutoMapper;

namespace SelroTor
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// One instance per process; RegisterTypes initializes it and registers it as both AppData
        /// and IAdminContext.
        /// </summary>
        private static AppData appData = new AppData();
        private StartupEventArgs args;
        public App()
        {
        }
        private ILog ErrorLog
        {
            get { return appData.ErrLog; }
        }
        
        protected override void OnStartup(StartupEventArgs e)
        {
            args = e;
            // Handlers are attached before base.OnStartup, so errors raised during container setup
            // and module loading are also reported.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AutoMapperService.Initialize();
            // Only assemblies loaded after this point reach the handler; AutoMapperService is
            // initialized first so it exists when they arrive.
            AppDomain.CurrentDomain.AssemblyLoad += (_, assemblyLoadArgs) =>
            {
                AutoMapperService.RegisterModules(assemblyLoadArgs.LoadedAssembly);
            };
            // Prism runs RegisterTypes and CreateShell from here, so args must already be stored
            // for RegisterTypes to register it.
            base.OnStartup(e);
        }
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            IOCHelper.Container = containerRegistry.GetContainer();
            
            containerRegistry.GetContainer().RegisterInstance(args);
            containerRegistry.GetContainer().RegisterDelegate(AutoMapperService.GetMapper);
            // Must run before State, ErrLog and Culture are registered or read below.
            // BaseDirectory ends with a separator, so "C:\App\" becomes "C:\App".
            appData.Init(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory));
            containerRegistry.GetContainer().RegisterInstanceMany([typeof(AppData),typeof(IAdminContext)], appData);
            containerRegistry.GetContainer().RegisterInstance(appData.State);
            containerRegistry.GetContainer().RegisterInstance(ErrorLog);

            containerRegistry.GetContainer().Register<IStatusProvider, ViewModels.StatusProvider>(Reuse.Singleton);
            // Resolving here creates the singleton during registration, so its culture is set
            // before the shell is created.
            containerRegistry.GetContainer().Resolve<IStatusProvider>().Culture = appData.Culture;
            containerRegistry.GetContainer().Register<ILanguageManager, LanguageManager>(Reuse.Singleton);
            // Resolved once here so all language resources are loaded before any view is built.
            containerRegistry.GetContainer().Resolve<ILanguageManager>().LoadAllResources();

            // Every injected IMessenger is the process-wide WeakReferenceMessenger.Default
            // instance.
            containerRegistry.GetContainer().RegisterInstance<IMessenger>(WeakReferenceMessenger.Default);

            containerRegistry.GetContainer().RegisterInstance(new DataBaseStorage.StaticDataContext());

            
            
            var moduleTypes = new[]
{
                typeof(XvisualCommon.XvisualCommonModule),
                typeof(SelroTorModule),
                typeof(Scada.Admin.App.AdminModule),
                typeof(ScadaAdminPresentationCommon.PresentationCommonModule),
                typeof(ScadaAdminPresentation.PresentationModule),
            };
            containerRegistry.GetContainer().RegisterModules(moduleTypes);


            // Built by hand with the IRegionManager that Prism registers before RegisterTypes
            // runs, then registered as one shared instance.
            var applicationOptionsViewModel = new ApplicationOptionsViewModel(containerRegistry.GetContainer().Resolve<IRegionManager>());
            containerRegistry.GetContainer().RegisterInstance(applicationOptionsViewModel);
            containerRegistry.GetContainer().Register<WebConfigViewModel>();

            containerRegistry.GetContainer().RegisterInstance(LoadingAttribute.LoadingManager);
        }
        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void ConfigureViewModelLocator()
        {
            base.ConfigureViewModelLocator();

            // Both resolvers return null, so no view model is found by naming convention.
            ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(_ => null);
            ViewModelLocationProvider.SetDefaultViewToViewModelTypeResolver(_ => null);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            HandleException(e.Exception, CommonPhrases.UnhandledException);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown object that is not an Exception is not reported.
            if (e.ExceptionObject is Exception ex)
            {
                HandleException(ex, CommonPhrases.UnhandledException);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleException(e.Exception, CommonPhrases.UnhandledException);
            // Marking it handled keeps the application running after a UI-thread exception.
            e.Handled = true;
        }

        /// <summary>
        /// Logs via ScadaUiUtils first, then shows a message box and writes the error log. Failures
        /// inside the try block are swallowed so reporting does not throw again.
        /// </summary>
        private void HandleException(Exception ex, string caption)
        {
            ScadaUiUtils.HandleError(appData.ErrLog, ex, caption);
            try
            {
                string message = $"{caption}:\n{ex.GetType().Name}: {ex.Message}";
                // Invoke marshals to the UI thread, since domain and task-scheduler events can
                // come from other threads. It is skipped when there is no current application or
                // dispatcher.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                });
                ErrorLog.WriteError(message, message);
            }
            catch
            {
            }
        }
    }
}
