// Stand-in for Telerik.XamarinForms.DataControls: RadListView (also under .ListView) with its cell, style and event-args types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>Lets a handler supply the view shown when the list has no items.</summary>
    public class EmptyViewRequestedEventArgs : EventArgs
    {
        public View EmptyView { get; set; }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    /// <summary>Root of a RadListView item template; holds the item's View.</summary>
    public class ListViewTemplateCell : ViewCell { }

    /// <summary>Look of a list item (e.g. the selected one).</summary>
    public class ListViewItemStyle : BindableObject
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
    }

    /// <summary>The same list under the ListView namespace, as the app's XAML names it.</summary>
    public class RadListView : Telerik.XamarinForms.DataControls.RadListView { }
}

namespace Telerik.XamarinForms.DataControls
{
    using Telerik.XamarinForms.DataControls.ListView;

    /// <summary>
    /// Headless list: one view per item (made from ItemTemplate) in a StackLayout. SelectedItem is mirrored in
    /// SelectedItems (single selection); SelectionChanged is that collection's CollectionChanged, sent with the list as sender.
    /// A user taps a row by setting SelectedItem.
    /// </summary>
    public class RadListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadListView)b).OnSelectedItemChanged(o, n));
        public static readonly BindableProperty SelectedItemStyleProperty = BindableProperty.Create(nameof(SelectedItemStyle), typeof(ListViewItemStyle), typeof(RadListView), null);
        public static readonly BindableProperty IsItemSwipeEnabledProperty = BindableProperty.Create(nameof(IsItemSwipeEnabled), typeof(bool), typeof(RadListView), false);

        readonly StackLayout panel = new StackLayout { Spacing = 0 };

        public RadListView()
        {
            Content = panel;
            SelectedItems.CollectionChanged += (s, e) => SelectionChanged?.Invoke(this, e);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>The selected items (at most one: it follows SelectedItem).</summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public ListViewItemStyle SelectedItemStyle { get => (ListViewItemStyle)GetValue(SelectedItemStyleProperty); set => SetValue(SelectedItemStyleProperty, value); }
        public bool IsItemSwipeEnabled { get => (bool)GetValue(IsItemSwipeEnabledProperty); set => SetValue(IsItemSwipeEnabledProperty, value); }

        /// <summary>SelectedItems' CollectionChanged: Remove (OldItems) for the old item, then Add (NewItems) for the new one.</summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> SelectionChanged;
        /// <summary>Raised when the list is (re)built with no items; a handler may set EmptyView.</summary>
        public event EventHandler<EmptyViewRequestedEventArgs> EmptyViewRequested;

        /// <summary>The current items, in order.</summary>
        public IReadOnlyList<object> Items => ItemsHelper.ToList(ItemsSource);

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void OnSelectedItemChanged(object oldItem, object newItem)
        {
            if (oldItem != null && SelectedItems.Contains(oldItem)) SelectedItems.Remove(oldItem);
            else if (newItem == null && SelectedItems.Count > 0) SelectedItems.Clear();
            if (newItem != null && !SelectedItems.Contains(newItem)) SelectedItems.Add(newItem);
        }

        void Rebuild()
        {
            panel.Children.Clear();
            var items = Items;
            foreach (var item in items)
            {
                panel.Children.Add(ItemsHelper.Realize(item, ItemTemplate, this));
            }
            if (items.Count == 0 && EmptyViewRequested != null)
            {
                var e = new EmptyViewRequestedEventArgs();
                EmptyViewRequested(this, e);
                if (e.EmptyView != null) panel.Children.Add(e.EmptyView);
            }
        }
    }
}
