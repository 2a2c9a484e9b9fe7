/*
 * Two DataGrid columns that build their cells in code. The password column shows a TextBlock
 * through a one-way masking binding, and edits in a TextBox bound with the column's own binding,
 * so edits write back. The multi-choice column finds the row's IList by reflection, shows its
 * items joined by commas, and edits them in a multi-select ListBox. Each selection change goes
 * into that list at once.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using XvisualControls.Extension;

namespace XvisualControls.Controls
{
    /// <summary>
    /// A column of passwords: the cell shows them masked (or plain with ShowPlainText), the editing
    /// cell is a TextBox.
    /// </summary>
    public class DataGridPasswordColumn : DataGridBoundColumn
    {
        /// <summary>
        /// These values are copied into the converter when a cell is generated, so a later change
        /// reaches only cells generated afterwards.
        /// </summary>
        public char MaskChar { get; set; } = '*';
        public int MaskLength { get; set; }
        public bool ShowPlainText { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var textBlock = new TextBlock();
            if (ElementStyle != null)
                textBlock.Style = ElementStyle;
            // Only a plain Binding is masked; any other binding kind, or ShowPlainText, takes the
            // branch below and shows the text unmasked.
            if (Binding is Binding binding && !ShowPlainText)
            {
                // Only the Path is carried over, so it resolves against the cell's row item; the
                // original binding's other settings are not copied.
                binding = new Binding
                {
                    Path = binding.Path,
                    Mode = BindingMode.OneWay,
                    Converter = new PasswordMaskConverter { MaskChar = MaskChar, MaskLength = MaskLength }
                };
                BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, binding);
            }
            else if (Binding != null)
            {
                BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, Binding);
            }
            return textBlock;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var textBox = new TextBox();
            if (EditingElementStyle != null)
                textBox.Style = EditingElementStyle;
            // The editing cell gets the column's own binding unmasked, so the TextBox shows and
            // edits the plain password.
            if (Binding != null)
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, Binding);
            return textBox;
        }
    }

    /// <summary>
    /// A column choosing several items of ItemsSource for each row. The row's collection of chosen
    /// items is given by the binding set on SelectedItemsProperty (or else by the row property
    /// SelectedItemsPropertyName); the cell shows them joined by commas.
    /// </summary>
    public class DataGridMultiComboBoxColumn : DataGridColumn
    {
        /// <summary>
        /// Only the path of a binding set on this property is used (in GetRowItems); the binding's
        /// value itself is never read.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(DataGridMultiComboBoxColumn));

        public IEnumerable ItemsSource { get; set; }

        public string SelectedItemsPropertyName { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var textBlock = new TextBlock();
            var list = GetRowItems(dataItem);
            // Each item shows through its ToString; a row without a list shows an empty cell.
            textBlock.Text = list == null ? "" : string.Join(", ", list.Cast<object>());
            return textBlock;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var list = GetRowItems(dataItem);
            var listBox = new ListBox { SelectionMode = SelectionMode.Multiple, ItemsSource = ItemsSource };
            if (list != null)
            {
                // The row's items are selected before the handler is attached, so this first
                // selection is not mirrored back into the list as duplicates.
                foreach (object item in list)
                    listBox.SelectedItems.Add(item);
                // Deselecting an item removes it from the row's list and selecting one appends it,
                // e.g. selecting "B" with ["A"] chosen gives ["A", "B"].
                listBox.SelectionChanged += (_, e) =>
                {
                    foreach (object item in e.RemovedItems)
                        list.Remove(item);
                    foreach (object item in e.AddedItems)
                        list.Add(item);
                };
            }
            return listBox;
        }

        private IList GetRowItems(object dataItem)
        {
            // The binding's path wins over SelectedItemsPropertyName. It is looked up as one
            // property name, e.g. "Roles", so a dotted path finds nothing.
            string path = (BindingOperations.GetBinding(this, SelectedItemsProperty)?.Path?.Path) ?? SelectedItemsPropertyName;
            // No path, no row, a missing property or a value that is not an IList all give null,
            // which means an empty cell and no mirroring.
            return string.IsNullOrEmpty(path) || dataItem == null
                ? null
                : dataItem.GetType().GetProperty(path)?.GetValue(dataItem) as IList;
        }
    }
}
