// Stand-in for Telerik.XamarinForms.Input.RadEntry and BorderStyle: an Entry with watermark, padding and border settings.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextProperty = BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), null,
            propertyChanged: (b, o, n) => ((RadEntry)b).Placeholder = (string)n);
        public static readonly BindableProperty WatermarkTextColorProperty = BindableProperty.Create(nameof(WatermarkTextColor), typeof(Color), typeof(RadEntry), Color.Default,
            propertyChanged: (b, o, n) => ((RadEntry)b).PlaceholderColor = (Color)n);
        /// <summary>
        /// Padding and BorderStyle are only stored here and change nothing on screen, unlike
        /// Telerik's RadEntry, which applies them to its border.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadEntry), default(Thickness));
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create(nameof(BorderStyle), typeof(BorderStyle), typeof(RadEntry), null);

        /// <summary>Hint shown while empty; mirrored into Entry.Placeholder.</summary>
        public string WatermarkText { get => (string)GetValue(WatermarkTextProperty); set => SetValue(WatermarkTextProperty, value); }
        public Color WatermarkTextColor { get => (Color)GetValue(WatermarkTextColorProperty); set => SetValue(WatermarkTextColorProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public BorderStyle BorderStyle { get => (BorderStyle)GetValue(BorderStyleProperty); set => SetValue(BorderStyleProperty, value); }
    }

    /// <summary>Border look of an input control (declared as a resource in App.xaml).</summary>
    public class BorderStyle : BindableObject
    {
        public double CornerRadius { get; set; }
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
    }
}
