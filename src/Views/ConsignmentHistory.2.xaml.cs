using System;
using System.Collections.Generic;
using System.Linq;

using ValvoLix.Model;
using ValvoLix.Data;

using Xamarin.Forms;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.DataControls;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using ZXing;
using ValvoLix.Views;
using System.Security.Cryptography.X509Certificates;
using ValvoLix.ViewModel;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {
        public ConsignmentHistory()
        {
            InitializeComponent();
        }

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

            scroll.Content = CommonGrid;
            root.Children.Add(scroll);
            Content = root;
        }

        private ContentView CreateSlideHeader(string text)
        {
            // Fixed height keeps each header the same size in the slide view.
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
        /// Builds one history list in the given grid row, binding its items and two-way selection
        /// to the named paths. Several lists share row 3 and are told apart by visibility.
        /// </summary>
        private RadListView CreateHistoryList(string name, int row, Thickness margin, string itemsSourcePath, string selectedItemPath, bool isVisible)
        {
            var list = new RadListView { StyleId = name };
            Grid.SetRow(list, row);
            list.Margin = margin;
            list.IsVisible = isVisible;
            list.SetBinding(RadListView.ItemsSourceProperty, new Binding(itemsSourcePath));
            list.SetBinding(RadListView.SelectedItemProperty, new Binding(selectedItemPath, BindingMode.TwoWay));
            list.IsItemSwipeEnabled = false;
            list.SelectionChanged += ConsList_SelectionChanged;
            list.SelectedItemStyle = new Telerik.XamarinForms.DataControls.ListView.ListViewItemStyle { BackgroundColor = Color.FromRgb(131, 169, 226) };
            CommonGrid.Children.Add(list);
            return list;
        }
        #endregion

        List<BookingData> consignmentData = new List<BookingData>();
        List<BookingData> PickupData = new List<BookingData>();

        List<ManifestData> ManifestsData = new List<ManifestData>();
        List<BookingData> AWBData = new List<BookingData>();

        List<ConsignmentDeliveryData> DeliveryDatas = new List<ConsignmentDeliveryData>();
        List<ConsignmentDeliveryData> AWBReceivingDatas = new List<ConsignmentDeliveryData>();

        Boolean IsConsignment = true;
        Boolean IsManifest = false;
        Boolean IsAWB = false;
        Boolean IsDelivery = true;
        Boolean IsAWBReceiving = false;
        Boolean IsPickup = true;

        #region populate consignments and manifest and AWB details
        /// <summary>
        /// Reloads the chosen groups from the local database; a group whose flag is false is left
        /// untouched, and a group with no rows has its list hidden.
        /// </summary>
        public void ShowConsignmentAndManifestAndAWBData(bool pIsWithConsignment, bool pIsWithManifest,bool pIsWithAWB)
        {
            CommonFunctions commonFunctions = new CommonFunctions();
            IsConsignment = pIsWithConsignment;
            IsManifest = pIsWithManifest;
            IsAWB = pIsWithAWB;
            if(IsConsignment)
            {
                consignmentData.Clear();
                PickupData.Clear();
                DeliveryDatas.Clear();
                AWBReceivingDatas.Clear();
                // With no local database the lists stay as the cleared empty lists and each is
                // hidden below.
                if (App.DB_EFORM_MASTER_LOCATL != null)
                {
                    consignmentData = App.DB_EFORM_MASTER_LOCATL.GetBookingData();
                    PickupData = App.DB_EFORM_MASTER_LOCATL.GetPickupBookingData();
                    DeliveryDatas = App.DB_EFORM_MASTER_LOCATL.GetDeliveryData(Constants.DeliveryTypeDelivery);
                    AWBReceivingDatas = App.DB_EFORM_MASTER_LOCATL.GetDeliveryData(Constants.DeliveryTypeReceiving);
                }
                if (consignmentData.Count > 0)
                {

                    ConsignmentList.IsVisible = IsConsignment;
                    // Sorts oldest first by scheduled pickup time when one exists, else by
                    // creation date; Convert.ToDateTime throws on text it cannot parse, and a null
                    // date becomes DateTime.MinValue and sorts first.
                    consignmentData = consignmentData.OrderBy(m => m.Data.PickupScheduleInfo != null ? Convert.ToDateTime(m.Data.PickupScheduleInfo.when) : Convert.ToDateTime(m.Data.CreatedDate)).ToList();
                    ConsignmentList.ItemsSource = consignmentData;
                }

                else
                    ConsignmentList.IsVisible = false;

                if (PickupData.Count > 0)
                {
                    PickupList.IsVisible = IsPickup;
                    PickupData = PickupData.OrderBy(m => m.Data.PickupScheduleInfo != null ? Convert.ToDateTime(m.Data.PickupScheduleInfo.when) : Convert.ToDateTime(m.Data.CreatedDate)).ToList();
                    PickupList.ItemsSource = PickupData;
                }

                else
                    PickupList.IsVisible = false;

                if (DeliveryDatas.Count > 0)
                {
                    DeliveryList.IsVisible = IsDelivery;
                    // Deliveries and receivings sort newest first, unlike the other lists which
                    // sort oldest first.
                    DeliveryList.ItemsSource = DeliveryDatas.OrderByDescending(x => x.DeliveryCreatedDate);
                }

                else
                    DeliveryList.IsVisible = false;

                if (AWBReceivingDatas.Count > 0)
                {
                    // IsAWBReceiving starts false and nothing here sets it, so this list stays
                    // hidden even when it has rows.
                    AWBReceivingList.IsVisible = IsAWBReceiving;
                    AWBReceivingList.ItemsSource = AWBReceivingDatas.OrderByDescending(x => x.DeliveryCreatedDate);
                }

                else
                    AWBReceivingList.IsVisible = false;

            }


            if (IsManifest)
            {
                ManifestsData.Clear();
                if (App.DB_EFORM_MASTER_LOCATL != null)
                    ManifestsData = App.DB_EFORM_MASTER_LOCATL.GetManifestData();

                if (ManifestsData.Count > 0)
                {
                    ManifestList.IsVisible = IsManifest;
                    // Manifests sort oldest first by creation date only.
                    ManifestsData = ManifestsData.OrderBy(x => Convert.ToDateTime(x.CreatedDate)).ToList();
                    ManifestList.ItemsSource = ManifestsData;
                }

                else
                    ManifestList.IsVisible = false;
            }

            if (IsAWB)
            {
                AWBData.Clear();
                if (App.DB_EFORM_MASTER_LOCATL != null)
                    AWBData = App.DB_EFORM_MASTER_LOCATL.GetAWBBookingData();

                if (AWBData.Count > 0)
                {
                    AWBList.IsVisible = IsAWB;
                    // The sorted list is kept in AWBData so the field matches the order shown.
                    AWBData = AWBData.OrderBy(m => m.Data.PickupScheduleInfo != null ? Convert.ToDateTime(m.Data.PickupScheduleInfo.when) : Convert.ToDateTime(m.Data.CreatedDate)).ToList();
                    AWBList.ItemsSource = AWBData.OrderBy(m => m.Data.PickupScheduleInfo != null ? Convert.ToDateTime(m.Data.PickupScheduleInfo.when) : Convert.ToDateTime(m.Data.CreatedDate));
                }
                   
                else
                    AWBList.IsVisible = false;
            }

        }
        #endregion



        #region populate Consignment,Manifest,AWB details on size allocation
        /// <summary>
        /// Runs on every size allocation, so a rotation or resize reloads the lists from the local
        /// database and sends the slide view back to the first slide.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Every row is collapsed first so only the row chosen for the current role below is
            // shown; rows 0 and 2 never get a height here.
            for (int i = 0; i < CommonGrid.RowDefinitions.Count; i++)
            {
                CommonGrid.RowDefinitions[i].Height = 0;

            }

            // PickupPerson selects which list row is shown: 1 shows the pickup list, 2 the row
            // shared by the consignment, manifest and AWB lists, 3 deliveries and 4 receivings.
            // Any other value leaves all rows at height 0.
            switch (Constants.PickupPerson)
            {
                case 1:
                    CommonGrid.RowDefinitions[1].Height = 50;
                    break;
                case 2:
                    CommonGrid.RowDefinitions[3].Height = 50;
                    break;
                case 3:
                    CommonGrid.RowDefinitions[4].Height = 50;
                    break;
                case 4:
                    CommonGrid.RowDefinitions[5].Height = 50;
                    break;
                default:
                    break;
            }
            

            // Only the consignment group is loaded here; manifest and AWB lists keep whatever they
            // last held until a caller passes true for them.
            ShowConsignmentAndManifestAndAWBData(true, false,false);
            // The slide order fixes each section's index: 0 is this list grid, then consignment,
            // manifest, AWB, delivery and receiving forms; SlideView_PropertyChanged relies on
            // index 0 being the list.
            slideView.ItemsSource = new View[] { CommonGrid, consDetails, ManifestDetails, AWBDetails,DeliveryDetails,AWBReceivingDetails };
            slideView.VisibleIndex = 0;
            slideView.IsVisible = true;
            // Setting "CDD" before the user swipes makes the next VisibleIndex change run
            // CheckPunchinOrPunchout, which resets every capture form.
            Constants.strProcessType = "CDD";
        }




        #endregion

        #region Populate on check empty details in consignments/ manifest / AWB lists
        private void ConsList_EmptyViewRequested(object sender, Telerik.XamarinForms.DataControls.EmptyViewRequestedEventArgs e)
        {
            var layout = new StackLayout();

            var noDataLabel = new Label { Text = "No details to show", TextColor = XamarinConstants.TextBlue };

            layout.Children.Add(noDataLabel);

            e.EmptyView = layout;
        }
        #endregion



        #region Tap event on consignment/ manifest / AWB details
        /// <summary>
        /// One handler serves all seven lists and branches on the sender. NewItems is null or
        /// empty-first when the selection is cleared, so only a new selection is acted on.
        /// </summary>
        private void ConsList_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null && e.NewItems[0] != null)
            { 
            if (sender == ConsList)
            {
                
                // The handler is detached before navigating so that rebinding or clearing the
                // selection on return cannot fire a second navigation; nothing in this class
                // reattaches it.
                ConsList.SelectionChanged -= ConsList_SelectionChanged;
             // A consignment with zero pieces only opens the side menu instead of the capture
             // screen; NoOfPieces must convert to a 16-bit integer or this throws.
             if (Convert.ToInt16(((BookingData)e.NewItems[0]).Data.NoOfPieces) == 0)
                        (App.Current.MainPage as MasterDetailPage).IsPresented = true;

                    else { 

                // Shared capture state is reset before GetCommonData reads the selected
                // consignment, so a stale history from the previous item cannot leak in.
                Constants.ArrHistoryData.Clear();
                Constants.ArrHistoryDataItems.Clear();
                CommonFunctions commonFunctions = new CommonFunctions();
                Constants.MainPageStatus = false;
                Constants.IsBackToMainPage = true;
                Constants.EditDetailsEnable = true;
                Constants.CapturingProcess = "C";
                        Constants.IsNewItemAdded = false;
                        Constants.CommoditiesProcess = 1;
                        Constants.IsSubmitSuccessful = false;
                Constants.SegregatedConsignmentDetails = ((BookingData)e.NewItems[0]).Data;
                Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
               Constants.RemoveReceive = false;
               Constants.RemoveImage = true;

                // Must run after SegregatedConsignmentDetails is set, because it reads that shared
                // state.
                commonFunctions.GetCommonData("Consignment");
                    commonFunctions = null;

                // In out-scan mode the side menu is shown and the capture screen is not pushed.
                if (Constants.IsOutScan)
                    {
                        (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                    }

                else
                {
                    var Capture = new Capturing();
                    NavigationPage.SetBackButtonTitle(this, " ");
                    Capture.ProcessType = "C";
                    GetCurrentPage().Navigation.PushAsync(Capture, false);

                        (App.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }
                }
            }
            else if (sender == PickupList)
            {
                PickupList.SelectionChanged -= ConsList_SelectionChanged;
                if (Convert.ToInt16(((BookingData)e.NewItems[0]).Data.NoOfPieces) == 0)
                    (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                else
                {
                    Constants.ArrHistoryData.Clear();
                    Constants.ArrHistoryDataItems.Clear();
                    CommonFunctions commonFunctions = new CommonFunctions();
                    Constants.MainPageStatus = false;
                    Constants.IsBackToMainPage = true;
                    Constants.EditDetailsEnable = true;
                    Constants.CapturingProcess = "C";
                    Constants.IsNewItemAdded = false;
                    Constants.CommoditiesProcess = 1;
                    Constants.IsSubmitSuccessful = false;
                    Constants.SegregatedConsignmentDetails = ((BookingData)e.NewItems[0]).Data;
                    Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                    Constants.RemoveReceive = false;
                    Constants.RemoveImage = true;

                    commonFunctions.GetCommonData("Consignment");
                    commonFunctions = null;

                    if (Constants.IsOutScan)
                    {
                        (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                    }

                    else
                    {
                        var Capture = new Capturing();
                        NavigationPage.SetBackButtonTitle(this, " ");
                        Capture.ProcessType = "C";
                        GetCurrentPage().Navigation.PushAsync(Capture, false);

                        (App.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }
                }
            }

            else if(sender == ManifestList) { 

                ManifestList.SelectionChanged -= ConsList_SelectionChanged;
                    // A manifest with no consignments only opens the side menu.
                    if (Convert.ToInt16(((ManifestData)e.NewItems[0]).NoOfConsignments) == 0)
                        (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                    else
                    {
                Constants.ArrHistoryData.Clear();
                Constants.ArrHistoryDataItems.Clear();
                       Constants.RemoveReceive = true;
                Constants.MainPageStatus = false;
                Constants.IsBackToMainPage = true;
                Constants.IsNewItemAdded = false;
               Constants.RemoveImage = true;
               CommonFunctions commonFunctions = new CommonFunctions();
                // Unlike the other branches this one does not push a capture page; it loads the
                // manifest by its id and only hides the menu, and it casts MainPage as a
                // NavigationPage holding a MasterDetailPage.
                commonFunctions.GetManifestCommonData(((ManifestData)e.NewItems[0]).TransportManifestId.ToString(), "Manifest");
                    commonFunctions = null;
                Constants.isManifested = true;

               ((MasterDetailPage)((NavigationPage)App.Current.MainPage).CurrentPage).IsPresented = false;
                    }
            }

            else if (sender == AWBList)
            {
                // AWB, delivery and receiving selections keep their handler attached and skip the
                // empty-item check, so they open even with zero pieces.
                CommonFunctions commonFunctions = new CommonFunctions();
                Constants.MainPageStatus = false;
                Constants.IsBackToMainPage = true;
                Constants.CapturingProcess = "C";
                Constants.IsNewItemAdded = false;
                Constants.IsSubmitSuccessful = false;
                Constants.SegregatedConsignmentDetails = ((BookingData)e.NewItems[0]).Data;
                Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                Constants.RemoveReceive = true;
                Constants.RemoveImage = true;

                commonFunctions.GetCommonData("AWB");
                commonFunctions = null;

                if (Constants.IsOutScan)
                {
                    (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                }

                else
                {
                    var Capture = new Capturing();
                    NavigationPage.SetBackButtonTitle(this, " ");
                    Capture.ProcessType = "C";
                    GetCurrentPage().Navigation.PushAsync(Capture, false);

                    (App.Current.MainPage as MasterDetailPage).IsPresented = false;
                }
                
            }

            else if (sender == DeliveryList)
            {
                CommonFunctions commonFunctions = new CommonFunctions();
                Constants.MainPageStatus = false;
                Constants.IsBackToMainPage = true;
                Constants.EditDetailsEnable = true;
                Constants.CapturingProcess = "C";
                Constants.IsNewItemAdded = false;
                Constants.IsSubmitSuccessful = false;
                Constants.SegregatedConsignmentDetails = ((ConsignmentDeliveryData)e.NewItems[0]).Data;
                Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                Constants.RemoveReceive = true;
                Constants.RemoveImage = true;

                commonFunctions.GetCommonData("Delivery");
                commonFunctions = null;

                if (Constants.IsOutScan)
                {
                    (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                }

                else
                {
                    var Capture = new Capturing();
                    NavigationPage.SetBackButtonTitle(this, " ");
                    // Delivery and receiving open the capture screen with process type "D"; the
                    // other list branches use "C".
                    Capture.ProcessType = "D";
                    GetCurrentPage().Navigation.PushAsync(Capture, false);

                    (App.Current.MainPage as MasterDetailPage).IsPresented = false;
                }
            }

            else if (sender == AWBReceivingList)
            {
                CommonFunctions commonFunctions = new CommonFunctions();
                Constants.MainPageStatus = false;
                Constants.IsBackToMainPage = true;
                Constants.EditDetailsEnable = true;
                Constants.CapturingProcess = "C";
                Constants.IsNewItemAdded = false;
                Constants.IsSubmitSuccessful = false;
                Constants.SegregatedConsignmentDetails = ((ConsignmentDeliveryData)e.NewItems[0]).Data;
                Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                Constants.RemoveReceive = true;
                Constants.RemoveImage = true;

                commonFunctions.GetCommonData("Receiving");
                commonFunctions = null;

                if (Constants.IsOutScan)
                {
                    (App.Current.MainPage as MasterDetailPage).IsPresented = true;
                }

                else
                {
                    var Capture = new Capturing();
                    NavigationPage.SetBackButtonTitle(this, " ");
                    Capture.ProcessType = "D";
                    GetCurrentPage().Navigation.PushAsync(Capture, false);

                    (App.Current.MainPage as MasterDetailPage).IsPresented = false;
                }
            }
            }
        }
        #endregion









        #region when page moved from one page to another page
        /// <summary>
        /// A swipe to a new slide is handled according to strProcessType: "CDD" resets every form,
        /// and the single letters refresh the matching form.
        /// </summary>
        void SlideView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VisibleIndex")
            {

                if (Constants.strProcessType == "CDD")
                {
                    CheckPunchinOrPunchout();
                }
                else if (Constants.strProcessType == "C")
                {
                    // The item data is deep-cloned so that edits in the form do not change the
                    // record held by the list until saved.
                    Constants.pickupItem = (BookingData.PickupScheduleData.PickupItem)Utilities.DeepClone(((BookingData.PickupScheduleData.PickupItem)Constants.SegregatedConsignmentDetails.Items));

                    // Status is "P" when a pickup time exists, "C" for a record whose AWB status
                    // type is AWB, "D" otherwise, and "N" for a new booking.
                    if (Constants.SegregatedConsignmentDetails != null && Constants.SegregatedConsignmentDetails.PickupInfo != null && Constants.IsNewBooking == false)
                        Constants.consignmentstatus = Constants.SegregatedConsignmentDetails.PickupInfo.when == null ? (Constants.SegregatedConsignmentDetails.AWBStatus != null && Constants.SegregatedConsignmentDetails.AWBStatus.StatusType.ToUpper() == "AWB" ? "C" : "D") : "P";
                    else if ((Constants.SegregatedConsignmentDetails != null && Constants.IsNewBooking == true))
                        Constants.consignmentstatus = "N";
                    Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;

                    if (Constants.SegregatedConsignmentDetails.PickupInfo != null)
                    {
                        // A who value of 4 makes the consignor the consignment person and 3 the
                        // consignee; other values leave the previous person in place.
                        if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 4)
                            Constants.consignmentperson = Constants.ConsignorId;
                        else if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 3)
                            Constants.consignmentperson = Constants.ConsigneeId;
                    }
                   


                    ItemsPageViewModel itemsPageViewModel = new ItemsPageViewModel();
                    itemsPageViewModel.ItemsInfoPage("Capturing");

                    SimpleCapture.RefreshCData();

                    // strProcessType is "C" inside this branch, so this test is false here and the
                    // back handler always runs.
                    if (Constants.strProcessType == "CDD")
                        slideView.VisibleIndex = 0;
                    else
                        SimpleCapture.BackBtncommonMethod(SimpleCapture.btnBack, new EventArgs());

                }

                else if (Constants.strProcessType == "M")
                {

                    Constants.EditDetailsEnable = true;
                    SimpleManifest.RefreshManifestPage();

                    if (Constants.strProcessType == "CDD")
                        slideView.VisibleIndex = 0;
                }

                else if (Constants.strProcessType == "A")
                {
                    Constants.pickupItem = (BookingData.PickupScheduleData.PickupItem)Utilities.DeepClone(((BookingData.PickupScheduleData.PickupItem)Constants.SegregatedConsignmentDetails.Items));

                    if (Constants.SegregatedConsignmentDetails != null && Constants.SegregatedConsignmentDetails.PickupInfo != null && Constants.IsNewBooking == false)
                        Constants.consignmentstatus = Constants.SegregatedConsignmentDetails.PickupInfo.when == null ? (Constants.SegregatedConsignmentDetails.AWBStatus != null && Constants.SegregatedConsignmentDetails.AWBStatus.StatusType.ToUpper() == "AWB" ? "C" : "D") : "P";
                    else if (Constants.SegregatedConsignmentDetails != null && Constants.IsNewBooking == true)
                        Constants.consignmentstatus = "N";

                    if (Constants.SegregatedConsignmentDetails.PickupInfo != null)
                    {
                        if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 4)
                            Constants.consignmentperson = Constants.ConsignorId;
                        else if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 3)
                            Constants.consignmentperson = Constants.ConsigneeId;
                    }
                   

                    Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                    ItemsPageViewModel itemsPageViewModel = new ItemsPageViewModel();
                    itemsPageViewModel.ItemsInfoPage("Capturing");

                    SimpleAWB.RefreshAWBData();

                    if (Constants.strProcessType == "CDD")
                        slideView.VisibleIndex = 0;
                    else
                       SimpleAWB.BackBtncommonMethod(SimpleAWB.btnBack, new EventArgs());

                }

                else if (Constants.strProcessType == "D")
                {
                    Constants.pickupItem = (BookingData.PickupScheduleData.PickupItem)Utilities.DeepClone(((BookingData.PickupScheduleData.PickupItem)Constants.SegregatedConsignmentDetails.Items));

                    if (Constants.SegregatedConsignmentDetails.PickupInfo != null)
                    {
                        if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 4)
                            Constants.consignmentperson = Constants.ConsignorId;
                        else if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 3)
                            Constants.consignmentperson = Constants.ConsigneeId;
                    }
                   

                    Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                    ItemsPageViewModel itemsPageViewModel = new ItemsPageViewModel();
                    itemsPageViewModel.ItemsInfoPage("Capturing");

                    if (Constants.strProcessType == "CDD")
                        slideView.VisibleIndex = 0;
                    else
                        SimpleDelivery.BackBtncommonMethod(SimpleDelivery.btndBack, EventArgs.Empty);

                }

                else if (Constants.strProcessType == "R")
                {
                    Constants.pickupItem = (BookingData.PickupScheduleData.PickupItem)Utilities.DeepClone(((BookingData.PickupScheduleData.PickupItem)Constants.SegregatedConsignmentDetails.Items));

                    if (Constants.SegregatedConsignmentDetails.PickupInfo != null)
                    {
                        if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 4)
                            Constants.consignmentperson = Constants.ConsignorId;
                        else if (Constants.SegregatedConsignmentDetails.PickupInfo.who == 3)
                            Constants.consignmentperson = Constants.ConsigneeId;
                    }

                    
                    Constants.SegregatedItemsDetails = Constants.SegregatedConsignmentDetails.Items;
                    ItemsPageViewModel itemsPageViewModel = new ItemsPageViewModel();
                    itemsPageViewModel.ItemsInfoPage("Capturing");

                    if (Constants.strProcessType == "CDD")
                        slideView.VisibleIndex = 0;
                    else
                        SimpleReceiving.BackBtncommonMethod(SimpleReceiving.btnrBack, EventArgs.Empty);

                }
            }

        }

        #endregion

        /// <summary>
        /// Resets all capture, AWB, delivery and receiving forms to their first tab with no buttons
        /// highlighted and no field active, and drops images and signatures from the previous item.
        /// </summary>
        private void CheckPunchinOrPunchout()
        {
      

            SimpleCapture.RefreshCData();

            #region clear byte arrays

            // Clearing the captured images and signatures stops them being attached to the next
            // item opened.
            Constants.barcodeImage = null;
            Constants.imageByteArray = null;
            Constants.senderSignature = null;
            Constants.receiverSignature = null;
            Constants.PickupBookingSignature = null;
            Constants.PickupBookingImage = null;
            #endregion

            #region clear variables

            Constants.Img1 = "";
            Constants.Img2 = "";
            Constants.Img3 = "";
            Constants.Img_value = null;

            Constants.MainPageStatus = false;
            Constants.IsImg2 = false;
            Constants.OpenDetailsEnable = true;
            Constants.IsLocationVisible = false;
            Constants.IsWebConnectivity = false;
            Constants.EditDetailsEnable = true;
            Constants.IsBackToMainPage = false;
            Constants.RemoveImage = true;
            Constants.PickupBookingbarcodeImage = null;
            Constants.IsPickupReviewSelected = false;
            Constants.IsBarcodeVisible = false;
            #endregion




            #region reset colors

            Constants.MainPageStatus = false;
            SimpleCapture.selectedTab = 0;
            SimpleAWB.selectedTab = 0;
            SimpleDelivery.selectedTab = 0;
            SimpleReceiving.selectedTab = 0;

            #region common colors
            SimpleCapture.btnDetails.BackgroundColor = SimpleCapture.btnConsignment.BackgroundColor = SimpleCapture.btnPack.BackgroundColor = SimpleCapture.btnReceive.BackgroundColor = SimpleCapture.btnBarcode.BackgroundColor =
            SimpleCapture.btnOrigin.BackgroundColor = SimpleCapture.btnDestination.BackgroundColor = SimpleCapture.btnservice.BackgroundColor = SimpleCapture.btnShipmentTerms.BackgroundColor = SimpleCapture.btnCommodies.BackgroundColor =
            SimpleCapture.btnPayment.BackgroundColor = SimpleCapture.btnValueAdded.BackgroundColor = SimpleCapture.btnConsigner.BackgroundColor = SimpleCapture.btnConsignee.BackgroundColor = SimpleCapture.btnBooking.BackgroundColor =
            SimpleCapture.btnAlert.BackgroundColor = SimpleCapture.btnSigns.BackgroundColor = SimpleCapture.btnSign.BackgroundColor = SimpleCapture.btnBarcd.BackgroundColor = SimpleCapture.btnReview.BackgroundColor = Constants.AppColor_Light;

            SimpleAWB.btnAWBDetails.BackgroundColor = SimpleAWB.btnAWBConsignment.BackgroundColor = SimpleAWB.btnAWBOrigin.BackgroundColor = SimpleAWB.btnAWBDestination.BackgroundColor = SimpleAWB.btnAWBservice.BackgroundColor = SimpleAWB.btnAWBShipmentTerms.BackgroundColor
                = SimpleAWB.btnAWBBarcode.BackgroundColor = SimpleAWB.btnAWBPack.BackgroundColor = SimpleAWB.btnAWBCommodies.BackgroundColor = SimpleAWB.btnAWBPayment.BackgroundColor = SimpleAWB.btnAWBValueAdded.BackgroundColor = SimpleDelivery.btnConsignorr.BackgroundColor =
                 SimpleDelivery.btnConsigneer.BackgroundColor = SimpleAWB.btndAlert.BackgroundColor = SimpleDelivery.btndSigns.BackgroundColor = SimpleDelivery.btndSign.BackgroundColor = SimpleDelivery.btndReadBarcd.BackgroundColor = SimpleAWB.btnAWBReview.BackgroundColor = Constants.AppColor_Light;
            #endregion common colors

            #region consignment colors

            SimpleCapture.txtConsignerType.IsActive = SimpleCapture.txtConsignerTitle.IsActive = SimpleCapture.txtConsignerIC.IsActive = SimpleCapture.txtConsignerMobile.IsActive = SimpleCapture.txtConsignerName.IsActive = SimpleCapture.txtConsignerEmail.IsActive = SimpleCapture.txtConsignerAccount.IsActive = SimpleCapture.txtConsignerCompany.IsActive = SimpleCapture.txtConsignerPostcode.IsActive =
               SimpleCapture.txtConsignerAddress1.IsActive = SimpleCapture.txtConsignerAddress2.IsActive = SimpleCapture.txtConsignerAddress3.IsActive = SimpleCapture.txtConsignerRemarks.IsActive = SimpleCapture.txtConsigneeType.IsActive =
               SimpleCapture.txtConsigneeTitle.IsActive = SimpleCapture.txtConsigneeIC.IsActive = SimpleCapture.txtConsigneeMobile.IsActive = SimpleCapture.txtConsigneeName.IsActive = SimpleCapture.txtConsigneeEmail.IsActive = SimpleCapture.txtConsigneeAccount.IsActive = SimpleCapture.txtConsigneeCompany.IsActive = SimpleCapture.txtConsigneePostcode.IsActive =
               SimpleCapture.txtConsigneeAddress1.IsActive = SimpleCapture.txtConsigneeAddress2.IsActive = SimpleCapture.txtConsigneeAddress3.IsActive = SimpleCapture.txtConsigneeRemarks.IsActive = SimpleCapture.txtServiceType.IsActive =
               SimpleCapture.txtServiceCODValue.IsActive = SimpleCapture.txtServiceInformation1.IsActive = SimpleCapture.txtServiceInformation2.IsActive = SimpleCapture.txtServiceType.IsActive = SimpleCapture.txtServiceType.IsActive =
               SimpleCapture.txtShipmentTermsType.IsActive = SimpleCapture.chkNINC.IsActive = SimpleCapture.txtInsuredFor.IsActive = SimpleCapture.chkBYCUSTOMER.IsActive = SimpleCapture.chkPICKUP.IsActive = SimpleCapture.chkWORDING.IsActive = SimpleCapture.txtShipmentTermsRemarks.IsActive =
               SimpleCapture.txtOrigin.IsActive = SimpleCapture.txtOriginGroup.IsActive = SimpleCapture.txtOriginCountry.IsActive = SimpleCapture.txtOriginState.IsActive = SimpleCapture.txtOriginCity.IsActive = SimpleCapture.txtOriginPostcode.IsActive = SimpleCapture.txtOriginHubFrom.IsActive =
               SimpleCapture.txtOriginRemarks.IsActive = SimpleCapture.txtOriginDeliveryRoutingCode.IsActive =

               SimpleCapture.txtDestination.IsActive = SimpleCapture.txtDestinationGroup.IsActive = SimpleCapture.txtDestinationCountry.IsActive = SimpleCapture.txtDestinationState.IsActive = SimpleCapture.txtDestinationCity.IsActive = SimpleCapture.txtDestinationPostcode.IsActive = SimpleCapture.txtDestinationHubTo.IsActive =
                SimpleCapture.txtDestinationRemarks.IsActive = SimpleCapture.txtDestinationDeliveryRoutingCode.IsActive =

                SimpleCapture.txtTotalWeight.IsActive = SimpleCapture.txtVolWeightFirst.IsActive = SimpleCapture.txtVolWeightLast.IsActive = SimpleCapture.txtHeightCalcWeight.IsActive = SimpleCapture.txtIsDHLWeight.IsActive = SimpleCapture.btnAddPieces.IsActive =
                SimpleCapture.chkOversize.IsActive = SimpleCapture.txtTotalAmount.IsActive = SimpleCapture.txtBasicCharge.IsActive = SimpleCapture.txtOtherCharges.IsActive = SimpleCapture.txtSurchargePercentage.IsActive = SimpleCapture.txtSurcharge.IsActive =
                SimpleCapture.txtTotalTax.IsActive = SimpleCapture.txtInvoiceNo.IsActive = SimpleCapture.txtInvoiceDate.IsActive = SimpleCapture.txtExportCurrency.IsActive = SimpleCapture.txtExportValue.IsActive = SimpleCapture.txtImportCurrency.IsActive =
                SimpleCapture.txtImportValue.IsActive = SimpleCapture.txtExportProduct.IsActive = SimpleCapture.txtImportProduct.IsActive =

                 SimpleCapture.txtPaymentType.IsActive = SimpleCapture.txtPaymentMode.IsActive = SimpleCapture.txtPaymentState.IsActive = SimpleCapture.txtPaymentClientCode.IsActive = SimpleCapture.txtPaymentJDE.IsActive =
                 SimpleCapture.txtPaymentTransactionNo.IsActive = SimpleCapture.txtPaymentTransactionDate.IsActive = SimpleCapture.txtPaymentScheme.IsActive = SimpleCapture.txtPaymentRemarks.IsActive = SimpleCapture.txtValueAdded.IsActive = false;
            #endregion consignment colors

            #region awb colors

            SimpleAWB.txtAWBConsignerType.IsActive = SimpleAWB.txtAWBConsignerTitle.IsActive = SimpleAWB.txtAWBConsignerIC.IsActive = SimpleAWB.txtAWBConsignerMobile.IsActive = SimpleAWB.txtAWBConsignerName.IsActive =
                SimpleAWB.txtAWBConsignerEmail.IsActive = SimpleAWB.txtAWBConsignerAccount.IsActive = SimpleAWB.txtAWBConsignerCompany.IsActive =
                SimpleAWB.txtAWBConsignerPostcode.IsActive = SimpleAWB.txtAWBConsignerAddress1.IsActive = SimpleAWB.txtAWBConsignerAddress2.IsActive = SimpleAWB.txtAWBConsignerAddress3.IsActive = SimpleAWB.txtAWBConsignerRemarks.IsActive = SimpleAWB.txtAWBConsigneeType.IsActive =
                SimpleAWB.txtAWBConsigneeTitle.IsActive = SimpleAWB.txtAWBConsigneeIC.IsActive = SimpleAWB.txtAWBConsigneeMobile.IsActive = SimpleAWB.txtAWBConsigneeName.IsActive = SimpleAWB.txtAWBConsigneeEmail.IsActive =
               SimpleAWB.txtAWBConsigneeAccount.IsActive = SimpleAWB.txtAWBConsigneeCompany.IsActive = SimpleAWB.txtAWBConsigneePostcode.IsActive = SimpleAWB.txtAWBConsigneeAddress1.IsActive =
               SimpleAWB.txtAWBConsigneeAddress2.IsActive = SimpleAWB.txtAWBConsigneeAddress3.IsActive = SimpleAWB.txtAWBConsigneeRemarks.IsActive = SimpleAWB.txtAWBServiceType.IsActive =
               SimpleAWB.txtAWBCODValue.IsActive = SimpleAWB.txtAWBInfo1.IsActive = SimpleAWB.txtAWBInfo2.IsActive = SimpleAWB.txtAWBServiceType.IsActive = SimpleAWB.txtAWBServiceType.IsActive =
              SimpleAWB.txtAWBShipmentType.IsActive = SimpleAWB.chkAWBNINC.IsActive = SimpleAWB.txtAWBlInsuredFor.IsActive = SimpleAWB.chkAWBBYCUSTOMER.IsActive =
                SimpleAWB.chkAWBPICKUP.IsActive = SimpleAWB.chkAWBERROR.IsActive = SimpleAWB.chkAWBWORDING.IsActive = SimpleAWB.txtAWBShipmentRemarks.IsActive =

                SimpleAWB.txtAWBOrigin.IsActive = SimpleAWB.txtAWBOriginGroup.IsActive = SimpleAWB.txtAWBOriginCountry.IsActive = SimpleAWB.txtAWBOriginState.IsActive = SimpleAWB.txtAWBOriginCity.IsActive = SimpleAWB.txtAWBOriginPostcode.IsActive =
                 SimpleAWB.txtAWBOriginHubFrom.IsActive = SimpleAWB.txtAWBOriginRemarks.IsActive = SimpleAWB.txtAWBOriginDelRouteCode.IsActive = SimpleAWB.txtAWBDestination.IsActive = SimpleAWB.txtAWBDestinationGroup.IsActive = SimpleAWB.txtAWBDestinationCountry.IsActive =
                 SimpleAWB.txtAWBDestinationState.IsActive = SimpleAWB.txtAWBDestinationCity.IsActive = SimpleAWB.txtAWBDestinationPostcode.IsActive = SimpleAWB.txtAWBDestinationHubTo.IsActive = SimpleAWB.txtAWBDestinationRemarks.IsActive = SimpleAWB.txtAWBDestinationRouteCode.IsActive = SimpleAWB.txtAWBTotalWeight.IsActive =
                 SimpleAWB.txtAWBVolWeightFirst.IsActive = SimpleAWB.txtAWBVolWeightLast.IsActive = SimpleAWB.txtAWBHeightCalcWeight.IsActive = SimpleAWB.txtAWBIsDHLWeight.IsActive = SimpleAWB.btnAWBAddPieces.IsActive = SimpleAWB.chkAWBOversize.IsActive = SimpleAWB.txtAWBTotalAmt.IsActive = SimpleAWB.txtAWBBasicCharge.IsActive =
                 SimpleAWB.txtAWBOtherCharges.IsActive = SimpleAWB.txtAWBSurchargePercent.IsActive = SimpleAWB.txtAWBSurchargeAmt.IsActive = SimpleAWB.txtAWBTotalTax.IsActive = SimpleAWB.txtAWBInvoiceNumber.IsActive = SimpleAWB.txtAWBInvoiceDate.IsActive = SimpleAWB.txtAWBExportCurrency.IsActive = SimpleAWB.txtAWBExportValue.IsActive =
                 SimpleAWB.txtAWBImportCurrency.IsActive = SimpleAWB.txtAWBImportValue.IsActive = SimpleAWB.txtAWBExportProduct.IsActive = SimpleAWB.txtAWBImportProduct.IsActive = SimpleAWB.txtAWBPaymentType.IsActive = SimpleAWB.txtAWBPaymentMode.IsActive = SimpleAWB.txtAWBPaymentState.IsActive =
                SimpleAWB.txtAWBPaymentClient.IsActive = SimpleAWB.txtAWBJDE.IsActive = SimpleAWB.txtAWBPaymentTransactionNo.IsActive = SimpleAWB.txtAWBPaymentTransactionDate.IsActive = SimpleAWB.txtAWBPaymentScheme.IsActive = SimpleAWB.txtAWBPaymentRemarks.IsActive = SimpleAWB.txtAWBValueAddeds.IsActive = false;

            #endregion awb colors

            #region delivery colors

            SimpleDelivery.txtDConsignorType.IsActive = SimpleDelivery.txtDConsignorTitle.IsActive = SimpleDelivery.txtDConsignorIC.IsActive =
               SimpleDelivery.txtDConsignorMobile.IsActive = SimpleDelivery.txtDConsignorName.IsActive = SimpleDelivery.txtDConsignorEmail.IsActive = SimpleDelivery.txtDConsignorAccount.IsActive = SimpleDelivery.txtDConsignorCompany.IsActive =
               SimpleDelivery.txtDConsignorPostcode.IsActive = SimpleDelivery.txtDConsignorAddress1.IsActive = SimpleDelivery.txtDConsignorAddress2.IsActive =
               SimpleDelivery.txtDConsignorAddress3.IsActive = SimpleDelivery.txtDConsignorRemarks.IsActive = SimpleDelivery.txtDConsigneeType.IsActive =
               SimpleDelivery.txtDConsigneeTitle.IsActive = SimpleDelivery.txtDConsigneeIC.IsActive = SimpleDelivery.txtDConsigneeMobile.IsActive = SimpleDelivery.txtDConsigneeName.IsActive =
               SimpleDelivery.txtDConsigneeEmail.IsActive = SimpleDelivery.txtDConsigneeAccount.IsActive = SimpleDelivery.txtDConsigneeCompany.IsActive =
               SimpleDelivery.txtDConsigneePostcode.IsActive = SimpleDelivery.txtDConsigneeAddress1.IsActive = SimpleDelivery.txtDConsigneeAddress2.IsActive =
               SimpleDelivery.txtDConsigneeAddress3.IsActive = SimpleDelivery.txtDConsigneeRemarks.IsActive = false;


            SimpleReceiving.txtrConsignorType.IsActive = SimpleReceiving.txtrConsignorTitle.IsActive = SimpleReceiving.txtrConsignorIC.IsActive =
               SimpleReceiving.txtrConsignorMobile.IsActive = SimpleReceiving.txtrConsignorName.IsActive = SimpleReceiving.txtrConsignorEmail.IsActive = SimpleReceiving.txtrConsignorAccount.IsActive = SimpleReceiving.txtrConsignorCompany.IsActive =
               SimpleReceiving.txtrConsignorPostcode.IsActive = SimpleReceiving.txtrConsignorAddress1.IsActive = SimpleReceiving.txtrConsignorAddress2.IsActive =
               SimpleReceiving.txtrConsignorAddress3.IsActive = SimpleReceiving.txtrConsignorRemarks.IsActive = SimpleReceiving.txtrConsigneeType.IsActive =
               SimpleReceiving.txtrConsigneeTitle.IsActive = SimpleReceiving.txtrConsigneeIC.IsActive = SimpleReceiving.txtrConsigneeMobile.IsActive = SimpleReceiving.txtrConsigneeName.IsActive =
               SimpleReceiving.txtrConsigneeEmail.IsActive = SimpleReceiving.txtrConsigneeAccount.IsActive = SimpleReceiving.txtrConsigneeCompany.IsActive =
               SimpleReceiving.txtrConsigneePostcode.IsActive = SimpleReceiving.txtrConsigneeAddress1.IsActive = SimpleReceiving.txtrConsigneeAddress2.IsActive =
               SimpleReceiving.txtrConsigneeAddress3.IsActive = SimpleReceiving.txtrConsigneeRemarks.IsActive = false;
            #endregion delivery colors
            #endregion
        }

        /// <summary>
        /// Returns the page to push onto from the app's root: the detail page of a master-detail
        /// root, or the current page of a navigation or tabbed root; for any other root it returns
        /// null and the push call throws.
        /// </summary>
        private Page GetCurrentPage()
        {
            Page currentPage = null;
            if (App.Current.MainPage is MasterDetailPage mdp)
                currentPage = mdp.Detail;
            else if (App.Current.MainPage is NavigationPage np)
                currentPage = np.CurrentPage;
            else if (App.Current.MainPage is TabbedPage tp)
                currentPage = tp.CurrentPage;
            return currentPage;
        }
    }
}
