/*
 * Builds the column set and row data for a WPF DataGrid of user records in code, and exposes them
 * through Prism commands and bindable properties for a view. The constructor wires the commands,
 * sets the watermark and calls InitDataGridColumns, which fills the role list, adds ten UserModel
 * rows and adds six columns. It also seeds a country list with two preselected entries. The first
 * column's header is a CheckBox bound two-way to AreAllItemsSelected, whose setter copies its
 * value onto each row's IsSelect, so ticking the header selects or clears all rows. Properties set
 * through SetProperty notify the view; the plain collection setters and Watermark do not.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelroTor.Models;
using System.Collections.ObjectModel;
using XvisualControls.Controls;

namespace SelroTor.ViewModels.SystemConfig
{
    public class DataGridShowViewModel : BindableBase
    {
        #region 整体初始化

        /// <summary>
        /// The setter raises no change notification, so swapping in a new collection is not seen by
        /// an existing binding, while Add calls on the current collection raise CollectionChanged.
        /// </summary>
        public ObservableCollection<DataGridColumn> DataGridColumns { get => _DataGridColumns; set => _DataGridColumns = value; }
        private ObservableCollection<DataGridColumn> _DataGridColumns = new ObservableCollection<DataGridColumn>();

        public ObservableCollection<UserModel> UserModels { get => _UserModels; set => _UserModels = value; }
        private ObservableCollection<UserModel> _UserModels = new ObservableCollection<UserModel>();

        public ObservableCollection<string> AllRoles { get => _AllRoles; set => _AllRoles = value; }
        /// <summary>
        /// Stays null until InitDataGridColumns assigns it.
        /// </summary>
        private ObservableCollection<string> _AllRoles;


        public DataGridShowViewModel()
        {
            #region Command
            // HeaderCheckCanExecute returns true, so this command is always enabled.
            HeaderCheckCommand = new DelegateCommand(HeaderCheckExecute, HeaderCheckCanExecute);
            CellEditEndingCommand = new DelegateCommand<DataGridCellEditEndingEventArgs>(CellEditEndingExecute);
            ButtonCommand = new DelegateCommand(ButtonExecute);
            SearchCommand = new DelegateCommand(SearchExecute);
            #endregion

            Watermark = "请输入搜索值";
            // InitDataGridColumns appends rather than replaces, so a second call adds ten more
            // rows and six more columns; only AllRoles is replaced.
            InitDataGridColumns();

            AvailableItems = new ObservableCollection<string>
            {
                "United States", "Canada", "Mexico", "Brazil", "Argentina",
                "United Kingdom", "France", "Germany", "Italy", "Spain",
                "China", "Japan", "India", "Australia"
            };

            // 初始化选中项
            SelectedItems = new ObservableCollection<object>();
            // Both values also appear in AvailableItems, so the initial selection is a subset of
            // the available list.
            SelectedItems.Add("Japan");
            SelectedItems.Add("Australia");
        }

        private void SearchExecute()
        {
            // Reads the current search text, which SearchText keeps up to date through SetProperty.
            var searchText = SearchText;
        }

        public void InitDataGridColumns()
        {
            // 角色列表
            AllRoles = new ObservableCollection<string>();
            AllRoles.Add("管理员");
            AllRoles.Add("操作员");
            AllRoles.Add("生产员");
            AllRoles.Add("质检员");
            AllRoles.Add("机修工");

            // IDs run from 0 to 9 and DescrModel holds the decimal text of the ID, e.g. row 3 gets
            // ID 3 and "3". IsSelect starts false, which matches the default false of
            // AreAllItemsSelected.
            for (int i = 0; i < 10; i++)
            {
                UserModels.Add(new UserModel() { ID = i, DescrModel = i.ToString(), IsSelect = false });
            }
            // 第一列：CheckBox，用于选择行（双向绑定到 IsSelect 属性）
            DataGridColumns.Add(new DataGridCheckBoxColumn()
            {
                Header = CreateHeaderCheckBox(),
                Binding = new Binding("IsSelect")
                {
                    // 使用 TwoWay 双向绑定
                    // 使属性变化时能够通知界面更新，反之界面勾选时对象属性也更新。
                    Mode = BindingMode.TwoWay,
                    // 使用 PropertyChanged 作为更新源触发器
                    // 当 CheckBox 被选中或取消选中时,立即更新对象的 IsSelect 属性,而不是等到失去焦点时才更新。
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            });

            // 第二列：编号
            DataGridColumns.Add(new DataGridTextColumn()
            {
                IsReadOnly = true,
                Header = "编号",
                Width=80,
                MaxWidth = 80,MinWidth= 80,
                Binding = new Binding("Id")
            }); // 绑定 Id 属性

            // 第三列：用户名
            DataGridColumns.Add(new DataGridTextColumn()
            {
                Header = "用户名",
                Width=90,
                Binding = new Binding("Name"), // 绑定 Name 属性
            });

            // 第四列：密码
            DataGridColumns.Add(new DataGridPasswordColumn()
            {
                Header = "密码",
                Width = 90,
                Binding = new Binding("Password") { Mode = BindingMode.TwoWay}, // 绑定 Password 属性
                MaskChar = '*',
                MaskLength = 8,
                ShowPlainText = false
            });

            // 第五列：启用状态
            DataGridColumns.Add(new DataGridCheckBoxColumn()
            {
                Header = "启用状态",
                Width = 90,
                Binding = new Binding("Enabled"), // 绑定 Enabled 属性
            });

            // 第六列：描述
            DataGridColumns.Add(new DataGridTextColumn()
            {
                Header = "描述",
                Width = 100,
                Binding = new Binding("Descr"), // 绑定 Descr 属性
            });
        }

        /// <summary>
        /// Setting Source = this makes the header read the view model directly, rather than relying
        /// on whatever DataContext the column header has.
        /// </summary>
        private FrameworkElement CreateHeaderCheckBox()
        {
            var checkBox = new CheckBox
            {
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            checkBox.HorizontalAlignment= HorizontalAlignment.Center;
            checkBox.VerticalAlignment= VerticalAlignment.Center;
            // TwoWay lets a click on the header push the new value into AreAllItemsSelected, whose
            // setter then updates each row; later changes to that property are also shown on the
            // box.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("AreAllItemsSelected")
            {
                Source = this,
                // 五种 BindingMode 的详细功能说明：
                // 
                // OneWay:
                // - 数据从源到目标单向流动
                // - 源属性变化时自动更新目标属性
                // - 目标属性变化时不会影响源属性
                //
                // TwoWay:
                // - 数据在源和目标之间双向流动
                // - 任一方属性变化都会更新另一方
                // - 有效值从一方传递到另一方
                //
                // OneTime:
                // - 只在绑定创建时传输一次数据
                // - 源属性变化不会影响目标属性
                // - 目标属性变化不会影响源属性
                //
                // OneWayToSource:
                // - 数据从目标到源单向流动
                // - 目标属性变化时更新源属性
                // - 源属性变化不会影响目标属性
                //
                // Default:
                // - 使用依赖属性的默认绑定模式
                // - 通常是OneWay或TwoWay
                // - 具体取决于属性的元数据定义
                Mode = BindingMode.TwoWay // 选择双向绑定，在交互使用更方便
            });
            return checkBox;
        }


        private void HeaderCheckExecute()
        {

            foreach (var item in UserModels)
            {
            }
        }

        private bool HeaderCheckCanExecute()
        {
            return true;
        }


        private void ButtonExecute()
        {

        }

        public bool ButtonCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Only committed edits are handled, so a cancelled edit does nothing. args.Row.Item is the
        /// bound row object. The as cast yields null when the editing element is not a TextBox, for
        /// example in the check-box columns.
        /// </summary>
        private void CellEditEndingExecute(DataGridCellEditEndingEventArgs args)
        {
            // 确保编辑动作已提交
            if (args.EditAction == DataGridEditAction.Commit)
            {
                var sourceItem = args.Row.Item;
                // 获取文本框内容
                var textBox = args.EditingElement as TextBox;
            }
        }

     
        #endregion


        #region  属性绑定

        /// <summary>
        /// The loop runs even when SetProperty finds the value unchanged, so setting the same value
        /// again still rewrites every row's IsSelect.
        /// </summary>
        public bool AreAllItemsSelected
        {
            get => _AreAllItemsSelected;
            set
            {
                SetProperty(ref _AreAllItemsSelected, value);
                foreach (var item in UserModels)
                {
                    // Reads the backing field, which SetProperty has just assigned. Setting true
                    // with the ten seeded rows makes all ten IsSelect values true.
                    item.IsSelect = _AreAllItemsSelected;
                }
            }
        }
        private bool _AreAllItemsSelected;

        public ObservableCollection<string> AvailableItems
        {
            get => _availableItems;
            set
            {
                SetProperty(ref _availableItems, value);
            }
        }

        public ObservableCollection<object> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the text actually differs; SearchExecute
        /// reads whatever value is current when it runs.
        /// </summary>
        public string SearchText
        {
            get => _SearchText;
            set => SetProperty(ref _SearchText, value);
        }

        /// <summary>
        /// Assigned once in the constructor. It raises no PropertyChanged, so later assignments are
        /// not pushed to bound controls.
        /// </summary>
        public string Watermark { get => _Watermark; set => _Watermark = value; }
        #endregion

        #region 声明属性
        private ObservableCollection<string> _availableItems;
        private ObservableCollection<object> _selectedItems;
        private string _SearchText;
        private string _Watermark;

        #endregion

        #region Command
        /// <summary>
        /// The command instances are created in the constructor; these auto-property setters raise
        /// no PropertyChanged.
        /// </summary>
        public DelegateCommand HeaderCheckCommand { get; set; }
        public DelegateCommand ButtonCommand { get; set; }
        /// <summary>
        /// Expects the DataGrid's CellEditEnding event args as its parameter, so the view must
        /// forward the event args to this command.
        /// </summary>
        public DelegateCommand<DataGridCellEditEndingEventArgs> CellEditEndingCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        #endregion
    }
}
