/*
 * Swaps a ToggleButton's Content between two values depending on its checked state. UpdateContent
 * is the one place that writes Content, and it runs once on attach, on every Checked and Unchecked
 * event, and whenever either content property changes, so the button follows both its state and
 * the bound values. OnDetaching removes both event handlers before calling the base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using HandyControl.Interactivity;

namespace ScadaAdminPresentationCommon.Attached
{
    public class ToggleContentBehavior : Behavior<ToggleButton>
    {
        public static readonly DependencyProperty SelectedContentProperty =
               DependencyProperty.Register(nameof(SelectedContent), typeof(object), typeof(ToggleContentBehavior), new PropertyMetadata(null, OnContentPropertyChanged));

        public static readonly DependencyProperty UnselectedContentProperty =
            DependencyProperty.Register(nameof(UnselectedContent), typeof(object), typeof(ToggleContentBehavior), new PropertyMetadata(null, OnContentPropertyChanged));

        public object SelectedContent
        {
            get => GetValue(SelectedContentProperty);
            set => SetValue(SelectedContentProperty, value);
        }

        public object UnselectedContent
        {
            get => GetValue(UnselectedContentProperty);
            set => SetValue(UnselectedContentProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Checked += OnToggleChanged;
            AssociatedObject.Unchecked += OnToggleChanged;
            UpdateContent();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Checked -= OnToggleChanged;
            AssociatedObject.Unchecked -= OnToggleChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Shared by both content properties; before attachment AssociatedObject is null and
        /// UpdateContent returns early, so values set beforehand are applied in OnAttached.
        /// </summary>
        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToggleContentBehavior behavior)
            {
                behavior.UpdateContent();
            }
        }

        private void OnToggleChanged(object sender, RoutedEventArgs e)
        {
            UpdateContent();
        }

        private void UpdateContent()
        {
            if (AssociatedObject == null) 
                return;

            // An indeterminate IsChecked (null) counts as unchecked and shows UnselectedContent.
            bool isChecked = AssociatedObject.IsChecked ?? false;
            AssociatedObject.Content = isChecked ? SelectedContent : UnselectedContent;
        }
    }
}
