/*
 * Builds the item card for the manifest list: a tinted stack of five caption rows, each tied to a
 * manifest field by name, wrapped in a Telerik list view template cell.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {
        // Item template of the manifest list: one card per manifest.
        private static object CreateManifestCell()
        {
            // The height is fixed at 110 whatever the rows hold.
            var card = new StackLayout
            {
                BackgroundColor = Color.FromRgb(205, 224, 238),
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10, 5, 10, 5),
                HeightRequest = 110
            };

            // The manifest number row passes 13 and 17 where the other rows pass 12 and 16.
            card.Children.Add(CreateDetailRow("Manifest No: ", "manifest_number", 13, 17));
            card.Children.Add(CreateDetailRow("Pickup Date: ", "pickup_datetime", 12, 16));
            card.Children.Add(CreateDetailRow("No of Pieces: ", "no_of_pieces", 12, 16));
            card.Children.Add(CreateDetailRow("From-To: ", "origindesc", 12, 16));
            card.Children.Add(CreateDetailRow("Status: ", "status", 12, 16));

            // Each call builds a separate card and cell.
            return new ListViewTemplateCell { View = card };
        }
    }
}
