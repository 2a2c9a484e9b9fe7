using System.Windows;
using System.Windows.Controls;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels.ApplicationOptionNode;

namespace SelroTor.Views.ApplicationOptionNode
{
	/// <summary>
	/// ApplicationOptionsView.xaml 的交互逻辑
	/// </summary>
	[RegisterAsView(typeof(ApplicationOptionsViewModel))]
	public partial class ApplicationOptionsView : UserControl
	{
		/// <summary>
		/// Paired with ApplicationOptionsViewModel through RegisterAsView; the XAML holds only the
		/// contentCtrl ContentControl.
		/// </summary>
		public ApplicationOptionsView()
		{
			InitializeComponent();
		}
	}
}
