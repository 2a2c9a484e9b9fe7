/*
 * Builds grid cell templates in code with FrameworkElementFactory and finds the editors those
 * templates produce. Each template method takes binding paths from the caller: one for the value
 * and one for IsEnabled. The three public check box methods all go through the same private
 * builder, so display, editing and column cells get identical check boxes. FindVisualChild walks
 * the rendered visual tree to reach an element that such a template created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SelroTor.Providers
{
    /// <summary>
    /// Cell templates shared by the users and roles grids, and a visual tree search for their editors.
    /// </summary>
    public class TemplatesProvider
    {
        /// <summary>
        /// The class has no fields, so the one shared instance can serve every grid.
        /// </summary>
        public static TemplatesProvider Instance { get; } = new TemplatesProvider();

        /// <summary>The row's select check box.</summary>
        public DataTemplate CreateCellTemplateCheckBox(string isCheckedPath, string isEnabledPath)
        {
            return CreateCheckBoxTemplate(isCheckedPath, isEnabledPath);
        }

        /// <summary>The row's select check box while the cell is edited.</summary>
        public DataTemplate CreateCellingTemplateCheckBox(string isCheckedPath, string isEnabledPath)
        {
            // Returns the same template as the display version, so the check box looks and binds
            // the same in and out of edit mode.
            return CreateCheckBoxTemplate(isCheckedPath, isEnabledPath);
        }

        /// <summary>A check box column without an editing template: the box writes the row at once.</summary>
        public DataTemplate CreateCellTemplateCheckBoxColumn(string isCheckedPath, string isEnabledPath)
        {
            return CreateCheckBoxTemplate(isCheckedPath, isEnabledPath);
        }

        /// <summary>The description's editor.</summary>
        public DataTemplate CreateEditingTemplateDescrTextBox(string textPath, string isEnabledPath)
        {
            var textBox = new FrameworkElementFactory(typeof(TextBox));
            textBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The text reaches the row only when the box loses focus, not on each keystroke.
            textBox.SetBinding(TextBox.TextProperty, new Binding(textPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            textBox.SetBinding(UIElement.IsEnabledProperty, new Binding(isEnabledPath));
            // Every cell that applies the template gets its own new TextBox from the factory.
            return new DataTemplate { VisualTree = textBox };
        }

        /// <summary>The first descendant of type T, depth first, or null.</summary>
        public T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // A parent with no visual children, for example one whose template is not applied yet,
            // also gives null, because the loop below does not run.
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;
                // Recursing before trying the next sibling makes the search depth first: with
                // children A (a Border holding a CheckBox) and B (a CheckBox), the CheckBox inside
                // A is returned.
                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }

        private static DataTemplate CreateCheckBoxTemplate(string isCheckedPath, string isEnabledPath)
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // PropertyChanged writes each click to the row at once, without waiting for the cell
            // edit to be committed.
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(isCheckedPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // IsEnabled follows the row's value; the box does not write it back.
            checkBox.SetBinding(UIElement.IsEnabledProperty, new Binding(isEnabledPath));
            return new DataTemplate { VisualTree = checkBox };
        }
    }
}
