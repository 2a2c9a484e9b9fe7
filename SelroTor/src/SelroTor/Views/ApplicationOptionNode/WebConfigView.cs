using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using SelroTor.ViewModels.ApplicationOptionNode;

namespace SelroTor.Views.ApplicationOptionNode
{
	/// <summary>
	/// WebConfigView.xaml 的交互逻辑
	/// </summary>
	[RegisterAsView(typeof(WebConfigViewModel))]
	public partial class WebConfigView : UserControl
	{
		public WebConfigView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Marks typed text as handled, blocking it, when it contains any character outside 0-9.
		/// For example, "12" passes and "1a" is blocked.
		/// </summary>
		private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
		{
			Regex regex = new Regex("[^0-9]+"); //正则表达式
			e.Handled = regex.IsMatch(e.Text);

		}
	}
}
