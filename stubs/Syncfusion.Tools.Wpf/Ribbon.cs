// Stand-in for Syncfusion's ribbon family (Syncfusion.Windows.Tools.Controls, not served):
// RibbonWindow, Ribbon (tabs, the selected tab index, the backstage shown or hidden, the quick
// access toolbar), RibbonTab, RibbonBar, RibbonButton, RibbonMenuItem, RibbonTextBox,
// QuickAccessToolBar, Backstage, BackstageTabItem and BackStageCommandButton. Plain WPF
// controls: they lay their items out as WPF's base controls do.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A plain window in this stub, unlike Syncfusion's RibbonWindow, which draws the ribbon and
    /// its quick access toolbar into the window's title bar.
    /// </summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// As a plain ItemsControl, this stub lays out every tab and its content together rather than
    /// only the selected tab's content under a row of tab headers as Syncfusion's Ribbon does. The
    /// BackStage and QuickAccessToolBar it holds are only stored, not placed in the ribbon.
    /// </summary>
    public class Ribbon : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Ribbon), new PropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly DependencyProperty BackStageProperty =
            DependencyProperty.Register("BackStage", typeof(Backstage), typeof(Ribbon), new PropertyMetadata(null));

        public static readonly DependencyProperty QuickAccessToolBarProperty =
            DependencyProperty.Register("QuickAccessToolBar", typeof(QuickAccessToolBar), typeof(Ribbon), new PropertyMetadata(null));

        /// <summary>Raised with the old and new index when the selected tab changes.</summary>
        public event PropertyChangedCallback SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public Backstage BackStage
        {
            get { return (Backstage)GetValue(BackStageProperty); }
            set { SetValue(BackStageProperty, value); }
        }

        public QuickAccessToolBar QuickAccessToolBar
        {
            get { return (QuickAccessToolBar)GetValue(QuickAccessToolBarProperty); }
            set { SetValue(QuickAccessToolBarProperty, value); }
        }

        public bool IsBackStageVisible { get; private set; }

        /// <summary>
        /// Only the Visibility of the Backstage object changes here, and that object is not shown
        /// by the ribbon itself, unlike Syncfusion's Ribbon, which opens the backstage over the
        /// window.
        /// </summary>
        public void ShowBackStage()
        {
            IsBackStageVisible = true;
            if (BackStage != null)
                BackStage.Visibility = Visibility.Visible;
        }

        public void HideBackStage()
        {
            IsBackStageVisible = false;
            if (BackStage != null)
                BackStage.Visibility = Visibility.Collapsed;
        }

        internal void SelectTab(RibbonTab tab)
        {
            var index = Items.IndexOf(tab);
            if (index >= 0)
                SelectedIndex = index;
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            var index = (int)e.NewValue;
            for (var i = 0; i < ribbon.Items.Count; i++)
                if (ribbon.Items[i] is RibbonTab tab)
                    tab.IsChecked = i == index;
            ribbon.SelectedIndexChanged?.Invoke(ribbon, e);
        }
    }

    public class RibbonTab : ItemsControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(RibbonTab), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(RibbonTab), new PropertyMetadata(false, OnIsCheckedChanged));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>Checking a tab selects it in its ribbon.</summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = (RibbonTab)d;
            if ((bool)e.NewValue && (LogicalTreeHelper.GetParent(tab) ?? ItemsControl.ItemsControlFromItemContainer(tab)) is Ribbon ribbon)
                ribbon.SelectTab(tab);
        }
    }

    public class RibbonBar : HeaderedItemsControl
    {
    }

    public class RibbonButton : ButtonAdv
    {
    }

    public class RibbonMenuItem : MenuItem
    {
    }

    public class RibbonTextBox : TextBox
    {
    }

    public class QuickAccessToolBar : ItemsControl
    {
    }

    public class Backstage : TabControl
    {
    }

    public class BackstageTabItem : TabItem
    {
    }

    /// <summary>A backstage entry that runs its Click handler instead of showing a page.</summary>
    public class BackStageCommandButton : Button
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(BackStageCommandButton), new PropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BackStageCommandButton)d).Content = e.NewValue;
        }
    }
}
