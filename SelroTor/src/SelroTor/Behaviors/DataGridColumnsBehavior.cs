/*
 * Attached property that fills a DataGrid's columns from a bound ObservableCollection of template
 * columns. Setting the property clears the grid, adds a fresh copy of each template made by
 * CreateColumnFromTemplate, and subscribes a handler to the collection's changes. That handler is
 * stored in a private attached property on the grid, so the next assignment can unsubscribe it
 * from the old collection. Later additions, removals and resets of the collection are mirrored on
 * the grid's Columns. Only DataGrid targets are acted on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using XvisualControls.Controls;

namespace SelroTor.Behaviors {
    public static class DataGridColumnsBehavior {
        /// <summary>
        /// Defaults to null; every change of value, including to or from null, runs
        /// OnBindableColumnsChanged.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<DataGridColumn>), typeof(DataGridColumnsBehavior), new FrameworkPropertyMetadata(null) { PropertyChangedCallback = OnBindableColumnsChanged }); //当依赖属性值发生变化时触发 OnBindableColumnsChanged 回调方法

        // 获取和设置依赖属性
        public static ObservableCollection<DataGridColumn> GetBindableColumns(DependencyObject obj) {
            // A grid that was never assigned returns the null default here.
            return (ObservableCollection<DataGridColumn>)obj.GetValue(BindableColumnsProperty);
        }

        public static void SetBindableColumns(DependencyObject obj, ObservableCollection<DataGridColumn> value) {
            obj.SetValue(BindableColumnsProperty, value);
        }

        // The grid's handler of its bound collection's changes, unhooked when another collection is set.
        private static readonly DependencyProperty ColumnsChangedHandlerProperty =
            DependencyProperty.RegisterAttached("ColumnsChangedHandler", typeof(NotifyCollectionChangedEventHandler), typeof(DataGridColumnsBehavior));

        // 当依赖属性值发生变化时，处理列替换和增加的逻辑
        private static void OnBindableColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Other element types can hold the property but are left untouched, and no handler is
            // stored for them.
            if (d is not DataGrid dataGrid) {
                return;
            }

            // The replaced collection no longer changes this grid.
            if (e.OldValue is ObservableCollection<DataGridColumn> oldColumns) {
                // The handler saved by the previous assignment is read back from the grid; without
                // this step the old collection would keep changing this grid's columns.
                oldColumns.CollectionChanged -= (NotifyCollectionChangedEventHandler)dataGrid.GetValue(ColumnsChangedHandlerProperty);
            }

            // 清除现有列  # 如果依赖属性发生变化，清除 DataGrid 中的所有现有列
            dataGrid.Columns.Clear();

            // 处理新的 BindableColumns 列集合
            if (e.NewValue is ObservableCollection<DataGridColumn> bindableColumns) {
                // A DataGridColumn can belong to only one DataGrid, so the grid gets copies and
                // the template instances stay unowned. Each copy is kept by its template, so
                // removing the template removes the copy.
                var copies = new Dictionary<DataGridColumn, DataGridColumn>();
                // Copies are added in the collection's order, so at assignment time the grid's
                // column order matches the templates' order.
                foreach (var column in bindableColumns) {
                    DataGridColumn newColumn = CreateColumnFromTemplate(column);
                    dataGrid.Columns.Add(newColumn);
                    copies[column] = newColumn;
                }

                // 监听列集合的变更
                NotifyCollectionChangedEventHandler handler = (sender, args) => {
                    // The lambda captures dataGrid and this assignment's copies dictionary, so
                    // each assignment keeps its own map from template to copy.
                    if (args.Action == NotifyCollectionChangedAction.Add) //如果是添加操作
                    {
                        foreach (DataGridColumn column in args.NewItems) {
                            // New items are added to the grid as given, without going through
                            // CreateColumnFromTemplate and without an entry in copies.
                            dataGrid.Columns.Add(column); //增加相应的列。
                        }
                    }
                    else if (args.Action == NotifyCollectionChangedAction.Remove) {
                        foreach (DataGridColumn column in args.OldItems) {
                            // A removed template maps to the copy made at assignment; otherwise
                            // the item itself is removed, which matches columns added by the Add
                            // branch. Example: templates A and B give copies A' and B', and
                            // removing B from the collection removes B' from the grid.
                            dataGrid.Columns.Remove(copies.TryGetValue(column, out var copy) ? copy : column);
                        }
                    }
                    else if (args.Action == NotifyCollectionChangedAction.Reset) {
                        // Reset only empties the grid; Replace and Move actions match none of the
                        // branches and change nothing.
                        dataGrid.Columns.Clear();
                    }
                };
                // Subscribing and storing happen together, so the value saved on the grid is the
                // delegate attached to bindableColumns.
                bindableColumns.CollectionChanged += handler;
                dataGrid.SetValue(ColumnsChangedHandlerProperty, handler);
            }
        }

        // 创建新的列，并根据模板进行配置
        private static DataGridColumn CreateColumnFromTemplate(DataGridColumn template) {
            // Each supported type gets a new instance whose listed properties are taken from the
            // template, and unlisted properties keep their defaults on the copy. Bindings, styles,
            // templates and items sources are assigned by reference, so the copy shares them with
            // the template.
            switch (template) {
                case DataGridTextColumn textTemplate: {
                        var newTextColumn = new DataGridTextColumn {
                            Header = textTemplate.Header,
                            Binding = textTemplate.Binding,
                            Width = textTemplate.Width,
                            MaxWidth = textTemplate.MaxWidth,
                            MinWidth = textTemplate.MinWidth,
                            IsReadOnly = textTemplate.IsReadOnly,
                            ElementStyle = textTemplate.ElementStyle
                        };
                        return newTextColumn;
                    }
                // Unlike the text case, only the header, binding, width and element style carry
                // over, so MaxWidth, MinWidth and IsReadOnly stay at their defaults on the copy.
                case DataGridCheckBoxColumn checkBoxTemplate: {
                        var newCheckBoxColumn = new DataGridCheckBoxColumn {
                            Header = checkBoxTemplate.Header,
                            Binding = checkBoxTemplate.Binding,
                            Width = checkBoxTemplate.Width,
                            ElementStyle = checkBoxTemplate.ElementStyle
                        };
                        return newCheckBoxColumn;
                    }
                // The mask settings carry over along with the header, binding, width and style.
                case DataGridPasswordColumn passwordTemplate: {
                        var newPasswordColumn = new DataGridPasswordColumn {
                            Header = passwordTemplate.Header,
                            Binding = passwordTemplate.Binding,
                            Width = passwordTemplate.Width,
                            ElementStyle = passwordTemplate.ElementStyle,
                            MaskChar = passwordTemplate.MaskChar,
                            MaskLength = passwordTemplate.MaskLength,
                            ShowPlainText = passwordTemplate.ShowPlainText
                        };
                        return newPasswordColumn;
                    }
                case DataGridComboBoxColumn comboboxTemplate: {
                        var newComboBoxColumn = new DataGridComboBoxColumn {
                            Header = comboboxTemplate.Header,
                            Width = comboboxTemplate.Width,
                            ElementStyle = comboboxTemplate.ElementStyle,
                            ItemsSource = comboboxTemplate.ItemsSource,
                            SelectedItemBinding = comboboxTemplate.SelectedItemBinding
                        };
                        return newComboBoxColumn;
                    }
                case DataGridTemplateColumn templateColumn: {
                        var newTemplateColumn = new DataGridTemplateColumn {
                            Header = template.Header,
                            Width = templateColumn.Width,
                            CellTemplate = templateColumn.CellTemplate,
                            CellEditingTemplate = templateColumn.CellEditingTemplate
                        };
                        return newTemplateColumn;
                    }

                case DataGridMultiComboBoxColumn multiComboBoxTemplate: {
                        DataGridMultiComboBoxColumn newMultiComboBoxColumn = new DataGridMultiComboBoxColumn {
                            Header = template.Header,
                            Width = multiComboBoxTemplate.Width,
                            ItemsSource = multiComboBoxTemplate.ItemsSource,                     //没有在模版中，设置绑定
                            SelectedItemsPropertyName = multiComboBoxTemplate.SelectedItemsPropertyName
                        };

                        // SelectedItems is bound to the fixed path RolesStrItems, two-way and
                        // updated on every property change, because the template's own binding is
                        // not read. Each row's item must expose that property for the binding to
                        // resolve.
                        var binding = new Binding("RolesStrItems") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };          //没有在模版中，设置绑定
                        BindingOperations.SetBinding(newMultiComboBoxColumn, DataGridMultiComboBoxColumn.SelectedItemsProperty, binding);

                        return newMultiComboBoxColumn;
                    }

                default:
                    // Any other column type makes the assignment throw partway through the loop.
                    // The grid keeps the copies added before the failure, and the collection gets
                    // no change handler.
                    throw new NotSupportedException($"Column type {template.GetType()} is not supported");
            }
        }
    }
}
