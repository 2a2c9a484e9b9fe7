using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace XvisualControls.Controls
{
    /// <summary>
    /// Shows its Content; a WinForms control given as Content is shown through a WindowsFormsHost.
    /// </summary>
    public class BridavelHost : ContentControl
    {
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (newContent is System.Windows.Forms.Control control)
            {
                Content = new WindowsFormsHost { Child = control };
                return;
            }
            base.OnContentChanged(oldContent, newContent);
        }
    }
}
