// Namespaces for the files that import none (the view manager's and assets manager's views and view models)
// or miss one (ProjectCore's IChildForm, DocumentViewModel's WeakEventHelper).
global using System.Windows;
global using System.Windows.Controls;
global using System.Windows.Input;
global using System.Windows.Media;
global using CommunityToolkit.Mvvm.ComponentModel;
global using CommunityToolkit.Mvvm.Input;
global using CommunityToolkit.Mvvm.Messaging;
global using DryIoc;
global using Scada.Admin.App.Code;
global using Scada.Admin.Interfaces;
global using Scada.CustomDataExt.Models;
global using ScadaAdminPresentation.Extension;
global using ScadaAdminPresentation.Messages;
global using ScadaAdminPresentation.Models;
global using ScadaAdminPresentation.Models.Enums;
global using ScadaAdminPresentation.ViewModels.ManagerTree.Assets;
global using ScadaAdminPresentation.ViewModels.ManagerTree.Views;
global using ScadaAdminPresentation.Views.ManagerTree.Assets;
global using SelroTor.ViewModels;
global using SelroTor.ViewModels.Managers;
global using XvisualCommon.AutoRegister.Attributes;
global using XvisualCommon.Language;
global using XvisualCommon.Utils;
