// Stand-in for Telerik.XamarinForms.Primitives RadTabView, TabViewItem and TabViewHeaderItem.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum TabViewHeaderPosition { Top, Bottom }

    /// <summary>Custom header content of a tab.</summary>
    public class TabViewHeaderItem : ContentView { }

    /// <summary>One tab: header text or header view, and the content shown while it is selected.</summary>
    public class TabViewItem : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabViewItem), null);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(TabViewHeaderItem), typeof(TabViewItem), null);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem), null);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false);

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public TabViewHeaderItem Header { get => (TabViewHeaderItem)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); internal set => SetValue(IsSelectedProperty, value); }
    }

    /// <summary>
    /// Headless tab view: Items holds the tabs, SelectedItem picks one (the first tab added is selected if none is),
    /// and the selected tab's Content is shown as this view's Content. Select a tab by setting SelectedItem.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RadTabView : ContentView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadTabView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadTabView)b).OnSelectedItemChanged(o as TabViewItem, n as TabViewItem));
        /// <summary>
        /// HeaderPosition is only stored, and no header strip is drawn from HeaderText or Header.
        /// Telerik's RadTabView shows a tab strip at this position that the user taps to switch
        /// tabs.
        /// </summary>
        public static readonly BindableProperty HeaderPositionProperty = BindableProperty.Create(nameof(HeaderPosition), typeof(TabViewHeaderPosition), typeof(RadTabView), TabViewHeaderPosition.Top);

        public RadTabView()
        {
            Items = new ObservableCollection<TabViewItem>();
            Items.CollectionChanged += OnItemsChanged;
        }

        public ObservableCollection<TabViewItem> Items { get; }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public TabViewHeaderPosition HeaderPosition { get => (TabViewHeaderPosition)GetValue(HeaderPositionProperty); set => SetValue(HeaderPositionProperty, value); }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedItem is TabViewItem sel && !Items.Contains(sel)) SelectedItem = Items.Count > 0 ? Items[0] : null;
            else if (SelectedItem == null && Items.Count > 0) SelectedItem = Items[0];
        }

        void OnSelectedItemChanged(TabViewItem oldItem, TabViewItem newItem)
        {
            if (oldItem != null) { oldItem.IsSelected = false; oldItem.PropertyChanged -= OnSelectedTabPropertyChanged; }
            if (newItem != null) { newItem.IsSelected = true; newItem.PropertyChanged += OnSelectedTabPropertyChanged; }
            Content = newItem?.Content;
        }

        void OnSelectedTabPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TabViewItem.ContentProperty.PropertyName) Content = ((TabViewItem)sender).Content;
        }
    }
}
