/*
 * Builds the consignment history screen in code rather than XAML. A root StackLayout holds a
 * slider grid, whose RadSlideView pages through three header slides, above a scrollable grid of
 * six rows that all start at height 0. Seven RadListViews are placed into those rows. Each list
 * binds its items and its two-way selection to named paths on the binding context, and all of them
 * share one selection handler and one empty-view handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Xamarin.Forms;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.DataControls;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using ZXing;
using ValvoLix.Views;
using System.Security.Cryptography.X509Certificates;
using ValvoLix.ViewModel;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {

        /// <summary>
        /// Each row definition is kept in a field. Every one of them is created with height 0.
        /// </summary>
        private Grid SliderGrid;
        private RowDefinition RowConnectingHead;
        private RadSlideView slideView;
        private Grid CommonGrid;
        private RowDefinition StkCustomer;
        private RowDefinition StkPickup;
        private RowDefinition StkConnectingPerson;
        private RowDefinition StkConnectingPerson1;
        private RowDefinition StkDeliveryPerson;
        private RowDefinition StkReceivingPerson;
        private RadListView ConsList;
        private RadListView PickupList;
        private RadListView ConsignmentList;
        private RadListView ManifestList;
        private RadListView AWBList;
        private RadListView DeliveryList;
        private RadListView AWBReceivingList;

        #region layout
        private void InitializeComponent()
        {
            var slides = new ContentView[]
            {
                CreateSlideHeader("Consignment Details"),
                CreateSlideHeader("Manifest Details"),
                CreateSlideHeader("AWB Details")
            };

            var root = new StackLayout();

            SliderGrid = new Grid
            {
                StyleId = "SliderGrid",
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HeightRequest = 0
            };
            RowConnectingHead = new RowDefinition { Height = 0 };
            SliderGrid.RowDefinitions.Add(RowConnectingHead);
            SliderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

            slideView = new RadSlideView { StyleId = "slideView" };
            Grid.SetRow(slideView, 0);
            slideView.PropertyChanged += SlideView_PropertyChanged;
            slideView.SlideButtonsSize = 35;
            slideView.MinimumHeightRequest = 65;
            slideView.Margin = new Thickness(0);
            slideView.ItemsSource = slides;
            SliderGrid.Children.Add(slideView);
            root.Children.Add(SliderGrid);

            var scroll = new ScrollView { Orientation = ScrollOrientation.Vertical };

            CommonGrid = new Grid
            {
                StyleId = "CommonGrid",
                Margin = new Thickness(0),
                BackgroundColor = Color.White
            };
            StkCustomer = new RowDefinition { Height = 0 };
            StkPickup = new RowDefinition { Height = 0 };
            StkConnectingPerson = new RowDefinition { Height = 0 };
            StkConnectingPerson1 = new RowDefinition { Height = 0 };
            StkDeliveryPerson = new RowDefinition { Height = 0 };
            StkReceivingPerson = new RowDefinition { Height = 0 };
            CommonGrid.RowDefinitions.Add(StkCustomer);
            CommonGrid.RowDefinitions.Add(StkPickup);
            CommonGrid.RowDefinitions.Add(StkConnectingPerson);
            CommonGrid.RowDefinitions.Add(StkConnectingPerson1);
            CommonGrid.RowDefinitions.Add(StkDeliveryPerson);
            CommonGrid.RowDefinitions.Add(StkReceivingPerson);
            CommonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

            ConsList = CreateHistoryList("ConsList", 0, new Thickness(0, 5, 0, 35), "ConsignmentData", "SelectedItem", true);
            PickupList = CreateHistoryList("PickupList", 1, new Thickness(0, 5, 0, 35), "PickupDetails", "SelectedItem", true);
            ConsignmentList = CreateHistoryList("ConsignmentList", 3, new Thickness(0, 0, 0, 35), "ConsignmentData", "SelectedItem", true);
            ManifestList = CreateHistoryList("ManifestList", 3, new Thickness(0, 0, 0, 35), "ManifestDetails", "Manifest_SelectedItem", false);
            AWBList = CreateHistoryList("AWBList", 3, new Thickness(0, 0, 0, 35), "AWBDetails", "AWB_SelectedItem", false);
            DeliveryList = CreateHistoryList("DeliveryList", 4, new Thickness(0, 5, 0, 35), "DeliveryDetails", "SelectedItem", true);
            AWBReceivingList = CreateHistoryList("AWBReceivingList", 5, new Thickness(0, 0, 0, 35), "AWBReceivingDetails", "AWBReceving_SelectedItem", true);
            ConsList.ItemTemplate = ConsignmentList.ItemTemplate = new DataTemplate(CreateHistoryItemCell);
            ManifestList.ItemTemplate = new DataTemplate(CreateManifestCell);
            AWBList.ItemTemplate = AWBReceivingList.ItemTemplate = CreateAwbTemplate();
            InitPickupTemplate();

            scroll.Content = CommonGrid;
            root.Children.Add(scroll);
            Content = root;
        }

        private ContentView CreateSlideHeader(string text)
        {
            var header = new Grid { HeightRequest = 100 };
            header.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = text,
                TextColor = Color.Blue
            });
            return new ContentView { Content = header };
        }

        /// <summary>
        /// Adds the list to CommonGrid, so this must only be called after CommonGrid is assigned.
        /// ConsignmentList, ManifestList and AWBList all sit in row 3, and only ConsignmentList
        /// starts visible. Nothing is placed in row 2 (StkConnectingPerson).
        /// </summary>
        private RadListView CreateHistoryList(string name, int row, Thickness margin, string itemsSourcePath, string selectedItemPath, bool isVisible)
        {
            var list = new RadListView { StyleId = name };
            Grid.SetRow(list, row);
            list.Margin = margin;
            list.IsVisible = isVisible;
            list.SetBinding(RadListView.ItemsSourceProperty, new Binding(itemsSourcePath));
            // The TwoWay mode writes the user's selection back to the bound property, as well as
            // reading it.
            list.SetBinding(RadListView.SelectedItemProperty, new Binding(selectedItemPath, BindingMode.TwoWay));
            list.IsItemSwipeEnabled = false;
            list.SelectionChanged += ConsList_SelectionChanged;
            list.EmptyViewRequested += ConsList_EmptyViewRequested;
            list.SelectedItemStyle = new Telerik.XamarinForms.DataControls.ListView.ListViewItemStyle { BackgroundColor = Color.FromRgb(131, 169, 226) };
            CommonGrid.Children.Add(list);
            return list;
        }
        #endregion
        #region Populate on check empty details in consignments/ manifest / AWB lists
        /// <summary>
        /// All seven lists use this handler. It supplies the label shown whenever a list's bound
        /// items are empty.
        /// </summary>
        private void ConsList_EmptyViewRequested(object sender, Telerik.XamarinForms.DataControls.EmptyViewRequestedEventArgs e)
        {
            var layout = new StackLayout();

            var noDataLabel = new Label { Text = "No details to show", TextColor = Color.Blue };

            layout.Children.Add(noDataLabel);

            e.EmptyView = layout;
        }
        #endregion
    }
}
