using AutoMapper;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using ScadaAdminPresentation;
using ScadaAdminPresentation.Dialogs;
using ScadaAdminPresentation.Infrastructure;
using ScadaAdminPresentation.Presentation;
using ScadaAdminPresentation.Services;
using ScadaAdminPresentation.ViewModels;
using ScadaAdminPresentationCommon.Infrastructure;
using XvisualCommon.AutoRegister;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Controls;

using XvisualCommon.Config;
using ScadaMapping;
using SelroTor.ViewModels;

using XvisualCommon.Infrastructure;
using System.Windows;
using SelroTor.Views;

using XvisualControls;

namespace SelroTor
{
    /// <summary>
    /// Listed in the module types registered by App.RegisterTypes.
    /// </summary>
    public class SelroTorModule : IXvisualModule
    {
        /// <summary>
        /// Receives the DryIoc container when loaded; this module adds nothing to it.
        /// </summary>
        public void Loaded(IContainer container) { }
    }
}
