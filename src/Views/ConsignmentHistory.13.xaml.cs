using ValvoLix.MVVM.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentHistory : ContentView
    {
        public ConsignmentHistory()
        {
            InitializeComponent();

            // Each instance of this view gets its own view model, so it does not share state with
            // other instances.
            this.BindingContext = new ConsignmentHistoryViewModel();
        }

        // Item template of the consignment list: one card per consignment.
        private static object CreateConsignmentCell()
        {
            var card = new StackLayout
            {
                BackgroundColor = Color.FromRgb(205, 224, 238),
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10, 5, 10, 5),
                HeightRequest = 110
            };

            // Row heights add up to 17 + 4 × 16 = 81, which fits inside the card's 110 height
            // minus 10 of vertical padding, leaving 19 spare.
            card.Children.Add(CreateDetailRow("AWB No: ", "airwaybill_no", 13, 17));
            card.Children.Add(CreateDetailRow("Departure Date: ", "departure_date", 12, 16));
            card.Children.Add(CreateDetailRow("Carrier No: ", "carrier_number", 12, 16));
            card.Children.Add(CreateDetailRow("From-To: ", "origin_code", 12, 16));
            card.Children.Add(CreateDetailRow("Status: ", "status", 12, 16));

            // The Telerik list view expects its item views wrapped in a ListViewTemplateCell.
            return new ListViewTemplateCell { View = card };
        }

        /// <summary>
        /// Builds a bold caption followed by a label bound to the given path, both at the same font
        /// size.
        /// </summary>
        private static StackLayout CreateDetailRow(string caption, string bindingPath, double fontSize, double height)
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
            // The path is resolved against each item's binding context, so it must match a
            // property name on the consignment item, or the label stays empty.
            value.SetBinding(Label.TextProperty, bindingPath);
            row.Children.Add(value);

            return row;
        }
    }
}
