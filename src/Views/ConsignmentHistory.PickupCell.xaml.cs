/*
 * Builds in code the item template used by the Telerik list views in this part of
 * ConsignmentHistory, then hands it to PickupList and DeliveryList. Each item is a tinted card
 * holding five horizontal rows, and each row pairs a bold caption with a label bound to one
 * property of the item: consignment_number, booking_date, consignee_name, consignee_address and
 * status. The template is kept in pickupTemplate, the one piece of state both methods share.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;

namespace ValvoLix.Views
{
	public partial class ConsignmentHistory : ContentView
	{
        /// <summary>
        /// Null until InitPickupTemplate assigns it, and one instance serves both lists; assigning
        /// it earlier would leave the lists with no template.
        /// </summary>
        DataTemplate pickupTemplate;

        /// <summary>
        /// Builds the per-item template for the pickup and delivery lists before ApplyPickupTemplate runs, so the template
        /// already exists when ApplyPickupTemplate is called.
        /// </summary>
        private void InitPickupTemplate()
		{
            // The factory lambda runs each time the list needs a new cell, so every item gets its
            // own fresh views, and the bindings resolve against that cell's item.
            pickupTemplate = new DataTemplate(() =>
            {
                // The fixed HeightRequest of 110 keeps every card the same height, so a long
                // address does not make its card taller.
                var mainView = new StackLayout()
                {
                    BackgroundColor = Color.FromRgb(205, 224, 238),
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(10, 5, 10, 5),
                    HeightRequest = 110,
                };



                // The first two rows use font size 13 with height 17, and the last three use size
                // 12 with height 16, so the number and date stand out.
                var numberRow = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 17,
                    Orientation = StackOrientation.Horizontal
                };

                var numberCaption = new Label()
                {
                    Text = "Consignmet No: ",
                    FontSize = 13,
                    FontAttributes=FontAttributes.Bold,
                    TextColor=Color.Black
                };

                var consignmentNumber = new Label()
                {
                    FontSize = 13,
                    TextColor = Color.Black
                };
                // The path must match a property name on the bound item exactly; if it does not,
                // the label stays empty instead of throwing.
                consignmentNumber.SetBinding(Label.TextProperty, new Binding("consignment_number"));

                numberRow.Children.Add(numberCaption);
                numberRow.Children.Add(consignmentNumber);

                mainView.Children.Add(numberRow);


                var dateRow = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 17,
                    Orientation = StackOrientation.Horizontal
                };

                var dateCaption = new Label()
                {
                    Text = "Consignmet Date: ",
                    FontSize = 13,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var consignmentDate = new Label()
                {
                    FontSize = 13,
                    TextColor = Color.Black
                };
                // No StringFormat is given, so the date shows in whatever text form the item's
                // booking_date property produces.
                consignmentDate.SetBinding(Label.TextProperty, new Binding("booking_date"));

                dateRow.Children.Add(dateCaption);
                dateRow.Children.Add(consignmentDate);

                mainView.Children.Add(dateRow);

                var consigneeRow = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var consigneeCaption = new Label()
                {
                    Text = "Consignee Name: ",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var consigneeName = new Label()
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                // Long names are not wrapped onto extra lines here, because the row's height is
                // fixed at 16.
                consigneeName.SetBinding(Label.TextProperty, new Binding("consignee_name"));

                consigneeRow.Children.Add(consigneeCaption);
                consigneeRow.Children.Add(consigneeName);

                mainView.Children.Add(consigneeRow);

                var addressRow = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var addressCaption = new Label()
                {
                    Text = "Address: ",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var consigneeAddress = new Label()
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                // This is the field that makes the template fit both pickups and deliveries.
                consigneeAddress.SetBinding(Label.TextProperty, new Binding("consignee_address"));

                addressRow.Children.Add(addressCaption);
                addressRow.Children.Add(consigneeAddress);

                mainView.Children.Add(addressRow);

                var statusRow = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var statusCaption = new Label()
                {
                    Text = "Status: ",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var consignmentStatus = new Label()
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                // The status is shown exactly as the item holds it, with no converter to translate
                // it.
                consignmentStatus.SetBinding(Label.TextProperty, new Binding("status"));

                statusRow.Children.Add(statusCaption);
                statusRow.Children.Add(consignmentStatus);

                mainView.Children.Add(statusRow);

                // RadListView templates must return a ListViewTemplateCell rather than a bare
                // view, so the card becomes the cell's View.
                var cell = new ListViewTemplateCell();
                cell.View = mainView;

                return cell;
            });
            // ApplyPickupTemplate is called only after pickupTemplate is assigned, so anything in it that reads the
            // template sees the finished value.
            ApplyPickupTemplate();
        }

        /// <summary>
        /// Pickup and delivery rows show the consignee address, so both lists take this template.
        /// </summary>
        private void ApplyPickupTemplate()
        {
            // The chained assignment is evaluated right to left, so DeliveryList receives the
            // template first and the same instance then goes to PickupList.
            PickupList.ItemTemplate = DeliveryList.ItemTemplate = pickupTemplate;
        }
    }
}
