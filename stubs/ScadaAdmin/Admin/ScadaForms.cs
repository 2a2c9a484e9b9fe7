// Stand-in for the SCADA platform's WinForms helpers: explorer node tags, error handling and form translation.
using System.Windows.Forms;
using Scada.Lang;
using Scada.Log;

namespace Scada.Forms
{
    /// <summary>What an explorer node opens: the form type and the arguments of its constructor.</summary>
    public class TreeNodeTag
    {
        public TreeNodeTag(Type formType, params object[] formArgs)
        {
            FormType = formType;
            FormArgs = formArgs;
        }

        public Type FormType { get; set; }
        public object[] FormArgs { get; set; }
        /// <summary>The form or view now open for the node, if any.</summary>
        public object ExistingForm { get; set; }
    }

    public static class ScadaUiUtils
    {
        public static string ErrorCaption { get; set; } = "Error";

        /// <summary>Writes the error to the log and shows it.</summary>
        public static void HandleError(ILog log, string errMsg)
        {
            log?.WriteError(errMsg);
            MessageBox.Show(errMsg, ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>Writes the exception to the log under the caption; the caller shows it.</summary>
        public static void HandleError(ILog log, Exception ex, string caption)
        {
            log?.WriteError(ex, caption);
        }
    }

    public static class FormTranslator
    {
        /// <summary>Sets the texts of the control and its child controls and menu items from the dictionary, by their names.</summary>
        public static void Translate(Control control, string dictKey)
        {
            if (Locale.TryGetDictionary(dictKey, out IReadOnlyDictionary<string, string> dict))
                Translate(control, dict);
        }

        private static void Translate(Control control, IReadOnlyDictionary<string, string> dict)
        {
            if (control.Name != "" && dict.TryGetValue(control.Name, out string text))
                control.Text = text;

            if (control is ToolStrip toolStrip)
                Translate(toolStrip.Items, dict);

            foreach (Control child in control.Controls)
            {
                Translate(child, dict);
            }
        }

        private static void Translate(ToolStripItemCollection items, IReadOnlyDictionary<string, string> dict)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Name != "" && dict.TryGetValue(item.Name, out string text))
                    item.Text = text;

                if (item is ToolStripDropDownItem dropDownItem)
                    Translate(dropDownItem.DropDownItems, dict);
            }
        }
    }
}
