// Stand-in for Telerik.XamarinForms.Primitives.RadSlideView: shows one item of ItemsSource at a time.
using System.Collections;
using System.Collections.Specialized;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// Headless slide view: VisibleIndex (kept equal to SelectedIndex) picks the item shown as Content;
    /// View items are shown as they are, others through ItemTemplate. Slide by setting VisibleIndex.
    /// </summary>
    public class RadSlideView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadSlideView), null,
            propertyChanged: (b, o, n) => ((RadSlideView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadSlideView), null,
            propertyChanged: (b, o, n) => ((RadSlideView)b).ShowCurrent());
        public static readonly BindableProperty VisibleIndexProperty = BindableProperty.Create(nameof(VisibleIndex), typeof(int), typeof(RadSlideView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadSlideView)b).OnIndexChanged((int)n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadSlideView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadSlideView)b).OnIndexChanged((int)n));
        /// <summary>
        /// SlideButtonsSize is only stored. This stub draws no slide buttons and has no swipe,
        /// unlike RadSlideView, which shows and sizes buttons for moving between items.
        /// </summary>
        public static readonly BindableProperty SlideButtonsSizeProperty = BindableProperty.Create(nameof(SlideButtonsSize), typeof(double), typeof(RadSlideView), 0d);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int VisibleIndex { get => (int)GetValue(VisibleIndexProperty); set => SetValue(VisibleIndexProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public double SlideButtonsSize { get => (double)GetValue(SlideButtonsSizeProperty); set => SetValue(SlideButtonsSizeProperty, value); }

        void OnIndexChanged(int index)
        {
            VisibleIndex = index;
            SelectedIndex = index;
            ShowCurrent();
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            ShowCurrent();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        void ShowCurrent()
        {
            var items = ItemsHelper.ToList(ItemsSource);
            int i = VisibleIndex;
            Content = i >= 0 && i < items.Count ? ItemsHelper.Realize(items[i], ItemTemplate, this) : null;
        }
    }
}
