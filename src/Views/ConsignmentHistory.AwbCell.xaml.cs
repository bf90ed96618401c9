/*
 * Builds the item template for a Telerik list view of air waybill records: each item is a
 * light-blue card of five caption/value rows. CreateAwbTemplate calls CreateDetailRow once per
 * row. Each row pairs a bold fixed caption with a label bound by path name to the item's binding
 * context.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
	public partial class ConsignmentHistory : ContentView
	{
        private static DataTemplate CreateAwbTemplate()
        {
            // The factory lambda runs whenever the list needs a new cell, so every cell gets its
            // own controls.
            return new DataTemplate(() =>
            {
                var card = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#CDE0EE"),
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(10, 5, 10, 5),
                    HeightRequest = 110
                };

                // The waybill row is emphasised with font 13 and height 17; the rest use 12 and
                // 16.
                card.Children.Add(CreateDetailRow("AWB No: ", "airwaybill_no", 13, 17));
                card.Children.Add(CreateDetailRow("Departure Date: ", "departure_date", 12, 16));
                card.Children.Add(CreateDetailRow("Carrier No: ", "carrier_number", 12, 16));
                card.Children.Add(CreateDetailRow("From-To: ", "origin_code", 12, 16));
                card.Children.Add(CreateDetailRow("Status: ", "status", 12, 16));

                return new ListViewTemplateCell { View = card };
            });
        }

        private static StackLayout CreateDetailRow(string caption, string path, double fontSize, double height)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HeightRequest = height
            };

            row.Children.Add(new Label
            {
                Text = caption,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = fontSize
            });

            var value = new Label
            {
                FontAttributes = FontAttributes.None,
                TextColor = Color.Black,
                FontSize = fontSize
            };
            // The path is resolved against the cell's BindingContext at runtime; an unknown path
            // leaves the label empty rather than throwing.
            value.SetBinding(Label.TextProperty, new Binding(path));
            row.Children.Add(value);

            return row;
        }
	}
}
