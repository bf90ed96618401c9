/*
 * Builds, in code, the card that a Telerik list view shows for each consignment history item.
 * CreateHistoryItemCell stacks five horizontal rows into one fixed-height card, and the small
 * helpers supply the rows and labels. Each row pairs a bold caption with plain labels bound by
 * property name, with no source set, so their values come from the binding context the cell
 * receives.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{    
    [XamlFilePath("Views\\ConsignmentHistory.xaml")]
    public partial class ConsignmentHistory : ContentView
    {
        /// <summary>
        /// Each call builds a new set of views, so no view instance is shared between cells.
        /// </summary>
        private static object CreateHistoryItemCell()
        {
            // The five row heights add to 17+17+16+16+16 = 82, so the rest of the 110 request is
            // taken by the 5+5 vertical padding and the layout's spacing.
            var card = new StackLayout
            {
                BackgroundColor = new Color(0.8039215803146362, 0.8784313797950745, 0.9333333373069763, 1d),
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10, 5, 10, 5),
                HeightRequest = 110
            };

            var numberRow = CreateRow(17);
            numberRow.Children.Add(CreateTextLabel("Consignmet No: ", 13));
            numberRow.Children.Add(CreateBoundLabel("consignment_number", 13));
            card.Children.Add(numberRow);

            var dateRow = CreateRow(17);
            dateRow.Children.Add(CreateTextLabel("Consignmet Date: ", 13));
            dateRow.Children.Add(CreateBoundLabel("booking_date", 13));
            card.Children.Add(dateRow);

            var consigneeRow = CreateRow(16);
            consigneeRow.Children.Add(CreateTextLabel("Consignee Name: ", 12));
            consigneeRow.Children.Add(CreateBoundLabel("consignee_name", 12));
            card.Children.Add(consigneeRow);

            var locationRow = CreateRow(16);
            locationRow.Children.Add(CreateTextLabel("Location: ", 12));
            locationRow.Children.Add(CreateBoundLabel("origindesc", 12));
            // A literal dash placed between the origin and destination labels makes this row read
            // as a route.
            locationRow.Children.Add(new Label
            {
                Text = "-",
                FontAttributes = FontAttributes.None,
                TextColor = Color.Black,
                FontSize = 12
            });
            locationRow.Children.Add(CreateBoundLabel("destinationdesc", 12));
            card.Children.Add(locationRow);

            var statusRow = CreateRow(16);
            statusRow.Children.Add(CreateTextLabel("Status: ", 12));
            statusRow.Children.Add(CreateBoundLabel("status", 12));
            card.Children.Add(statusRow);

            // The finished card becomes the cell's view, so the cell's binding context reaches
            // every bound label inside it.
            return new ListViewTemplateCell { View = card };
        }

        /// <summary>
        /// Zero margin and padding keep the row's height request equal to the passed value.
        /// </summary>
        private static StackLayout CreateRow(double height)
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HeightRequest = height
            };
        }

        /// <summary>
        /// Captions are bold; the labels from CreateBoundLabel are not, which sets values apart
        /// from captions.
        /// </summary>
        private static Label CreateTextLabel(string text, double fontSize)
        {
            return new Label
            {
                Text = text,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = fontSize
            };
        }

        private static Label CreateBoundLabel(string path, double fontSize)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.None,
                TextColor = Color.Black,
                FontSize = fontSize
            };
            // Only a path is given, so the text follows the inherited binding context.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
