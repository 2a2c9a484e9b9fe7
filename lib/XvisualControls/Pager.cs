/*
 * Page navigation for a list. Each button works out its target page when clicked and hands it to
 * GoToPage, which keeps it in range, asks PageChanging, sets CurrentPage and raises PageChanged.
 * TotalPages is worked out again whenever TotalItems or PageSize changes, and the text is
 * refreshed whenever CurrentPage or TotalPages changes. A PageSize change after loading also asks
 * PageChanging: a refusal puts the old size back, and an acceptance returns to page 1. Setting
 * CurrentPage directly raises neither event.
 */
using System.Windows;
using System.Windows.Controls;
using XvisualControls.Args;

namespace XvisualControls
{
    /// <summary>
    /// Page navigation for a list: first, previous, next and last page, and the page count worked
    /// out from TotalItems and PageSize. A move to another page, or a new PageSize, raises
    /// PageChanging first (a handler may refuse it) and PageChanged after.
    /// </summary>
    public class Pager : UserControl
    {
        /// <summary>
        /// Two-way by default, so a bound view model receives the page the pager moves to.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(nameof(CurrentPage), typeof(int), typeof(Pager),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((Pager)d).UpdateText()));

        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(Pager),
            new FrameworkPropertyMetadata(10, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Pager)d).OnPageSizeChanged((int)e.OldValue)));

        public static readonly DependencyProperty TotalItemsProperty = DependencyProperty.Register(nameof(TotalItems), typeof(int), typeof(Pager),
            new FrameworkPropertyMetadata(0, (d, _) => ((Pager)d).UpdateTotalPages()));

        /// <summary>
        /// Also two-way, so the computed page count flows back to a bound source.
        /// </summary>
        public static readonly DependencyProperty TotalPagesProperty = DependencyProperty.Register(nameof(TotalPages), typeof(int), typeof(Pager),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((Pager)d).UpdateText()));

        private readonly TextBlock _pageText = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        /// <summary>
        /// Set while a refused size is being put back, so that change does not ask PageChanging
        /// again.
        /// </summary>
        private bool _restoringPageSize;

        public Pager()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            // The targets are lambdas evaluated at click time, so they use the current page. "<"
            // on page 1 asks for 0, which is clamped to 1, equals the current page and so does
            // nothing.
            panel.Children.Add(MakeButton("|<", () => 1));
            panel.Children.Add(MakeButton("<", () => CurrentPage - 1));
            panel.Children.Add(_pageText);
            panel.Children.Add(MakeButton(">", () => CurrentPage + 1));
            panel.Children.Add(MakeButton(">|", () => TotalPages));
            Content = panel;
            // Property callbacks do not fire for default values, so the first text, "1 / 1", is
            // set here.
            UpdateText();
        }

        public event EventHandler<PageChangingEventArgs> PageChanging;
        public event EventHandler PageChanged;

        public int CurrentPage { get => (int)GetValue(CurrentPageProperty); set => SetValue(CurrentPageProperty, value); }
        public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }
        public int TotalItems { get => (int)GetValue(TotalItemsProperty); set => SetValue(TotalItemsProperty, value); }
        public int TotalPages { get => (int)GetValue(TotalPagesProperty); set => SetValue(TotalPagesProperty, value); }

        /// <summary>Moves to the page (kept within 1 and TotalPages) unless a PageChanging handler refuses.</summary>
        public void GoToPage(int page)
        {
            // Math.Max keeps the range valid when TotalPages is 0 or less, since Math.Clamp throws
            // when its minimum exceeds its maximum. With 5 pages, 7 becomes 5.
            page = Math.Clamp(page, 1, Math.Max(1, TotalPages));
            // Staying on the same page raises neither PageChanging nor PageChanged.
            if (page == CurrentPage || !AllowChange())
                return;
            // SetCurrentValue changes the value while leaving any binding on CurrentPage in place;
            // its callback refreshes the text.
            SetCurrentValue(CurrentPageProperty, page);
            // Raised after the value is set, so handlers read the new CurrentPage.
            PageChanged?.Invoke(this, EventArgs.Empty);
        }

        private Button MakeButton(string text, Func<int> targetPage)
        {
            var button = new Button { Content = text, MinWidth = 28, Margin = new Thickness(2, 0, 2, 0) };
            button.Click += (_, _) => GoToPage(targetPage());
            return button;
        }

        private bool AllowChange()
        {
            // The flag starts true, so with no handlers the change is allowed; all handlers share
            // one args object, so the last one to set it decides.
            var args = new PageChangingEventArgs();
            PageChanging?.Invoke(this, args);
            return args.AllowChange;
        }

        private void OnPageSizeChanged(int oldSize)
        {
            if (_restoringPageSize)
                return;
            // Before loading, a size is just applied: no question is asked, no event is raised and
            // the page is kept.
            if (!IsLoaded)
            {
                // A size given by the first bindings is not a change of the user's.
                UpdateTotalPages();
                return;
            }
            if (!AllowChange())
            {
                _restoringPageSize = true;
                // The old size also flows back through a two-way binding, undoing the source's
                // change.
                SetCurrentValue(PageSizeProperty, oldSize);
                _restoringPageSize = false;
                return;
            }
            UpdateTotalPages();
            // The first page is set without asking again; PageChanged is raised even when the page
            // was already 1, since the page contents change with the size.
            SetCurrentValue(CurrentPageProperty, 1);
            PageChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateTotalPages()
        {
            // A size of 0 or less counts as 1, so the division below cannot fail.
            int size = PageSize > 0 ? PageSize : 1;
            // Ceiling division: 25 items at size 10 give (25 + 9) / 10 = 3 pages, and 0 items give
            // 0, raised to 1.
            SetCurrentValue(TotalPagesProperty, Math.Max(1, (TotalItems + size - 1) / size));
        }

        private void UpdateText() => _pageText.Text = $"{CurrentPage} / {TotalPages}";
    }
}
