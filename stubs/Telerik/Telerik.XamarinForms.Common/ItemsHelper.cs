// Stand-in for Telerik.XamarinForms.Common: shared item/template helpers used by the other Telerik stand-ins.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    /// <summary>Turns an ItemsSource plus an optional DataTemplate into views, the way the items controls here need it.</summary>
    public static class ItemsHelper
    {
        public static List<object> ToList(IEnumerable source)
        {
            var list = new List<object>();
            if (source != null)
                foreach (var item in source) list.Add(item);
            return list;
        }

        /// <summary>A View item is used as it is; otherwise the template (or a Label showing the item) is made, with the item as BindingContext.</summary>
        public static View Realize(object item, DataTemplate template, BindableObject container)
        {
            if (template == null && item is View v) return v;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            object content = template?.CreateContent();
            View view = content is ViewCell cell ? cell.View : content as View;
            if (view == null) view = new Label { Text = item?.ToString() };
            if (content is BindableObject b) b.BindingContext = item;
            view.BindingContext = item;
            return view;
        }
    }
}
