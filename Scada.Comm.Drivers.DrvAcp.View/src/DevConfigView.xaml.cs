/*
 * Code-behind for the device configuration view; besides loading the XAML it lets callers move
 * keyboard focus to a named element through the IFocusHandler contract.
 */
using System.Windows;
using System.Windows.Controls;

using Scada.Comm.Drivers.DrvAcp.View.Profiles;

using ScadaAdminPresentationCommon.Interfaces;

#pragma warning disable CA1416

namespace Scada.Comm.Drivers.DrvAcp.View
{
    /// <summary>
    /// DevConfigView.xaml
    /// </summary>
    public partial class DevConfigView : UserControl, IFocusHandler
    {
        public DevConfigView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Установить фокус на элемент, если он найден
        /// </summary>
        public void TryFocus(string target)
        {
            // Names that are not found, or that resolve to something other than a
            // FrameworkElement, are ignored without error.
            if (FindName(target) is FrameworkElement element)
            {
                element.Focus();
            }
        }
    }
}
