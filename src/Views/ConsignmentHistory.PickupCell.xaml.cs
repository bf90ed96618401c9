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
        DataTemplate pickupTemplate;

        /// <summary>
        /// Builds the per-item template for the pickup and delivery lists before ApplyPickupTemplate runs, so the template
        /// already exists when ApplyPickupTemplate is called.
        /// </summary>
        private void InitPickupTemplate()
		{
            // The factory runs once per realized item, so each card gets its own controls rather
            // than sharing one view tree between rows.
            pickupTemplate = new DataTemplate(() =>
            {
                // Five rows of 17, 17, 16, 16 and 16 make 82, and 5 top and 5 bottom padding bring
                // that to 92. The fixed 110 leaves room for the stack's default spacing between
                // rows; a sixth row or larger fonts would need this raised.
                var mainView = new StackLayout()
                {
                    BackgroundColor = Color.FromRgb(205, 224, 238),
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(10, 5, 10, 5),
                    HeightRequest = 110,
                };



                // A horizontal row with a fixed height of 17, so a long value is held to one
                // line's height instead of growing the card.
                var stackLayout = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 17,
                    Orientation = StackOrientation.Horizontal
                };

                var label = new Label()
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
                // The binding paths are the property names on the item's binding context. If a
                // name does not match, the label stays empty and no error is raised.
                consignmentNumber.SetBinding(Label.TextProperty, new Binding("consignment_number"));

                stackLayout.Children.Add(label);
                stackLayout.Children.Add(consignmentNumber);

                mainView.Children.Add(stackLayout);


                var stackLayout2 = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 17,
                    Orientation = StackOrientation.Horizontal
                };

                var label2 = new Label()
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
                // Shows booking_date as the item supplies it, with no string format, so any date
                // formatting has to happen in the item itself.
                consignmentDate.SetBinding(Label.TextProperty, new Binding("booking_date"));

                stackLayout2.Children.Add(label2);
                stackLayout2.Children.Add(consignmentDate);

                mainView.Children.Add(stackLayout2);

                // The consignee rows use 12pt text in 16-high rows, one size below the 13pt
                // consignment rows above.
                var stackLayout3 = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var label3 = new Label()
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
                consigneeName.SetBinding(Label.TextProperty, new Binding("consignee_name"));

                stackLayout3.Children.Add(label3);
                stackLayout3.Children.Add(consigneeName);

                mainView.Children.Add(stackLayout3);

                var stackLayout4 = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var label4 = new Label()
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
                // A long address is clipped by the fixed 16 row height rather than wrapped.
                consigneeAddress.SetBinding(Label.TextProperty, new Binding("consignee_address"));

                stackLayout4.Children.Add(label4);
                stackLayout4.Children.Add(consigneeAddress);

                mainView.Children.Add(stackLayout4);

                var stackLayout5 = new StackLayout()
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    HeightRequest = 16,
                    Orientation = StackOrientation.Horizontal
                };

                var label5 = new Label()
                {
                    Text = "Status: ",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var consignmnentStatus = new Label()
                {
                    FontSize = 12,
                    TextColor = Color.Black
                };
                consignmnentStatus.SetBinding(Label.TextProperty, new Binding("status"));

                stackLayout5.Children.Add(label5);
                stackLayout5.Children.Add(consignmnentStatus);

                mainView.Children.Add(stackLayout5);

                // A Telerik ListViewTemplateCell is used because the Telerik list view takes its
                // own cell type instead of a Xamarin.Forms ViewCell.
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
            PickupList.ItemTemplate = DeliveryList.ItemTemplate = pickupTemplate;
        }
    }
}
