/*
 * Extends the Xamarin.Forms WebView with a bindable string Path property, so XAML bindings and
 * styles can set it.
 */
using Xamarin.Forms;

namespace ValvoLix
{
   public class CustomWebView:WebView
    {
        /// <summary>
        /// The key holds a null default, and the Path getter and setter only wrap GetValue and
        /// SetValue on it.
        /// </summary>
        public static readonly BindableProperty PathProperty =
              BindableProperty.Create(propertyName: "Path",
                                   returnType: typeof(string), declaringType: typeof(CustomWebView),
                                   defaultValue: default(string));

        public string Path
        {
            get
            {
                return (string)GetValue(CustomWebView.PathProperty);
            }
            set
            {
                SetValue(CustomWebView.PathProperty, value);
            }
        }
    }
}
