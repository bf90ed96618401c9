/*
 * A role-based landing screen that builds one tab per module, chosen by the user type saved in the
 * application properties. It swaps each tab's content and rebuilds the toolbar whenever the
 * selection changes. The constructor queues tab creation through AddTabMenu. The tab view's
 * PropertyChanged handler then recreates pages and toolbar buttons on each selection change. The
 * toolbar commands (edit, new booking, history, PDF, logout) jump straight to fixed tab indexes,
 * so they rely on the tab order the constructor adds. IsRaisedFromToolbar, SelectedListItemId and
 * SelectedModule carry state from GetSelectedItem to the selection handler and to PDF generation.
 */
using Acr.UserDialogs;
using ValvoLix.Helper;
using ValvoLix.Helpers;
using ValvoLix.ViewModel;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        /// <summary>
        /// Read at each use, so it is the signed-in user's id. The user id property must be set.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Filled once by the static initializer through reflection; the declaring type there is
        /// this page's class, so every log entry is tagged with its class name.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// Set to true by GetSelectedItem just before it changes the selected tab, so the selection
        /// handler leaves an edited record's page alone for the headers that check it. The handler
        /// sets it back to false at the end of its SelectedItem branch.
        /// </summary>
        public bool IsRaisedFromToolbar;
        /// <summary>
        /// Shared by every error handler on the page to send exception details to the server log.
        /// The methods that call the web service create their own short-lived ServiceHelper in a
        /// using block instead.
        /// </summary>
        private ServiceHelper objSerHpr = new ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// -1 means no record has been picked; PDFGenerate does nothing while it holds that value.
        /// GetSelectedItem overwrites it with the consignment, manifest or airway bill id it finds
        /// first.
        /// </summary>
        private long? SelectedListItemId = -1;
        /// <summary>
        /// Holds "Consignment", "Manifest" or "AWB" after GetSelectedItem runs, and is sent as the
        /// Type parameter of the PDF request alongside SelectedListItemId.
        /// </summary>
        private string SelectedModule = string.Empty;
        public LandingPage()
        {
            try
            {
                ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
                // The loading indicator is hidden in the finally block below, so it covers only
                // InitializeComponent and the queueing of the setup work, not the tab creation
                // itself.
                UserDialogs.Instance.ShowLoading("Loading...");
                InitializeComponent();
                var userType = Application.Current.Properties[Constants.App_Prop_UserType].ToString();
                // The commands and tabs are created in a delegate queued to the main thread rather
                // than run inline. An exception thrown inside that delegate is outside this
                // constructor's try block. The delegate is async so that it can await each
                // AddTabMenu call in turn and keep the tabs in the listed order.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    LogoutCommand = new Command(Logout);
                    EditCommand = new Command(GetSelectedItem);
                    NavigateHistoryCommand = new Command(Navigate);
                    CreateNewCommand = new Command(CreateNewBooking);
                    CreateNewAWBCommand = new Command(CreateNewAWBBooking);
                    CreateNewManifestCommand = new Command(CreateNewManifestBooking);
                    GeneratePDFCommand = new Command(PDFGenerate);
                    // Each role gets a fixed tab sequence, and the later toolbar methods address
                    // tabs by index. For a connecting person the indexes run 0 history, 1 booking,
                    // 2 manifest, 3 update status, 4 offload, 5 airway bill. For a receiving
                    // person index 1 is the airway bill. Changing this order or the header texts
                    // also requires changing those indexes and the header comparisons in
                    // TabView_PropertyChanged.
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                    {
                        // Adding Consignment History View  
                        await AddTabMenu("Consignment History", "History.png", "ConsignmentHistory");
                        // Adding Consignment Booking View  
                        await AddTabMenu("Consignment Booking", "Booking.png", "ConsignmentBooking");
                    }
                    else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson)
                    {
                        // Adding Pickup Details View  
                        await AddTabMenu("Pickup Details", "History.png", "ConsignmentHistory");
                        // Adding Consignment Booking View  
                        await AddTabMenu("Consignment Booking", "Booking.png", "ConsignmentBooking");
                    }
                    else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                    {
                        // Adding Consignment History View  
                        await AddTabMenu("Booking History", "History.png", "ConsignmentHistory");
                        // Adding Consignment Booking View  
                        await AddTabMenu("Consignment Booking", "Booking.png", "ConsignmentBooking");
                        // Adding Manifest View  
                        await AddTabMenu("Manifest Booking", "Manifest.png", "ManifestBooking");
                        // Adding Scan and Update view  
                        await AddTabMenu("Update Status", "Scan.png", "UpdateStatus");
                        // Adding Offload View  
                        await AddTabMenu("Offload", "OffLoad.png", "Offload");
                        // Adding Airway bill View  
                        await AddTabMenu("Airway Bill", "AWB.png", "Airwaybill");
                    }
                    else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                    {
                        // Adding Consignment History View  
                        await AddTabMenu("Delivery Details", "History.png", "ConsignmentHistory");
                        // Adding Airway bill View  
                        await AddTabMenu("Airway Bill", "AWB.png", "Airwaybill");
                        // Adding Scan and Update view  
                        await AddTabMenu("Update Status", "Scan.png", "UpdateStatus");
                    }
                    else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                    {
                        // Adding Consignment History View  
                        await AddTabMenu("Delivery Details", "History.png", "ConsignmentHistory");
                        // Adding Consignment Booking View  
                        await AddTabMenu("Consignment Details", "Booking.png", "ConsignmentBooking");
                        // Adding Scan and Update view  
                        await AddTabMenu("Update Status", "Scan.png", "UpdateStatus");
                    }
                });
                // Logged once the main-thread work has been queued, not once it has finished.
                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);
            }
            catch (Exception ex)
            {
                // Constructor failures are only sent to the server log; the page is still created,
                // possibly with no tabs.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// when the tab view changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for every property change on the tab view, but it rebuilds content only when
            // SelectedItem changes. The page title is updated on every call before that check. If
            // nothing is selected, TabSource is null, and the resulting exception is caught and
            // logged.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var TabSource = tabView.SelectedItem as TabViewItem;
                this.Title = TabSource.HeaderText;
                // For the chosen header, this creates a fresh page and view model and replaces the
                // tab content, so unsaved input on a tab is discarded each time the tab is
                // re-selected. Headers that match no branch keep their current content and get
                // only the Logout item.
                if (e.PropertyName == "SelectedItem")
                {
                    // Clearing first means the buttons of the previous tab never stay on the
                    // toolbar. Every path below ends by adding Logout as a secondary item.
                    this.ToolbarItems.Clear();
                    // "Consignment Booking" is rebuilt even when the selection came from
                    // GetSelectedItem. "Consignment Details", the delivery person's label for the
                    // same screen, is skipped in that case so the record just opened is kept.
                    if (TabSource.HeaderText == "Consignment Booking" || (TabSource.HeaderText == "Consignment Details" && !IsRaisedFromToolbar))
                    {
                        var consignmentBookingViewModel = new ConsignmentBookingViewModel();
                        var consignmentBooking = new ConsignmentBooking(consignmentBookingViewModel);
                        var Reset = new ToolbarItem { Command = consignmentBookingViewModel.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                        var Save = new ToolbarItem { Command = consignmentBookingViewModel.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                        // A delivery person gets the booking page without Save and Reset; any
                        // other role gets Save followed by Reset, both bound to the new view
                        // model's commands.
                        if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                        {
                            this.ToolbarItems.Add(Save);
                            this.ToolbarItems.Add(Reset);
                        }
                        TabSource.Content = consignmentBooking;
                    }
                    else if (TabSource.HeaderText == "Consignment History" || TabSource.HeaderText == "Booking History" || TabSource.HeaderText == "Pickup Details" || TabSource.HeaderText == "Delivery Details")
                    {
                        // All four history headers share one page type. The
                        // ConsignmentHistoryViewModel created next is not passed to that page.
                        var consignmenthistory = new ConsignmentHistory();
                        var conviewmodel = new ConsignmentHistoryViewModel();
                        TabSource.Content = consignmenthistory;
                    }
                    else if (TabSource.HeaderText == "Manifest Booking" && !IsRaisedFromToolbar)
                    {
                        // Skipped while IsRaisedFromToolbar is set, so that a manifest opened
                        // through GetSelectedItem is not replaced by an empty one.
                        var manifestviewModel = new ManifestViewModel();
                        var manifest = new Manifest(manifestviewModel);
                        var Reset = new ToolbarItem { Command = manifestviewModel.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                        var Save = new ToolbarItem { Command = manifestviewModel.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                        this.ToolbarItems.Add(Save);
                        this.ToolbarItems.Add(Reset);
                        TabSource.Content = manifest;
                    }
                    else if (TabSource.HeaderText == "Update Status")
                    {
                        // Passes true here, whereas AddTabMenu builds the first instance with
                        // false. The Scan toolbar button is bound to this instance's ScanCommand,
                        // so it acts on the page that is being shown.
                        var scanandupdateStatus = new ScanAndUpdateStatus(true);
                        var scan = new ToolbarItem { Command = scanandupdateStatus.ScanCommand, Icon = "ScanBarcode.png", Text = "Scan", Priority = 0, Order = ToolbarItemOrder.Default };
                        this.ToolbarItems.Add(scan);
                        TabSource.Content = scanandupdateStatus;
                    }
                    else if (TabSource.HeaderText == "Offload" && !IsRaisedFromToolbar)
                    {
                        // Offload content is created only here, on selection, because AddTabMenu
                        // has no case for the "Offload" screen name.
                        var offloadviewModel = new OffLoadViewModel();
                        var offload = new OffLoad(offloadviewModel);
                        var Reset = new ToolbarItem { Command = offloadviewModel.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                        var Save = new ToolbarItem { Command = offloadviewModel.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                        this.ToolbarItems.Add(Save);
                        this.ToolbarItems.Add(Reset);
                        TabSource.Content = offload;
                    }
                    else if (TabSource.HeaderText == "Airway Bill" && !IsRaisedFromToolbar)
                    {
                        // Skipped while IsRaisedFromToolbar is set, so that an airway bill opened
                        // through GetSelectedItem stays in place.
                        var airwaybillViewModel = new AirwaybillViewModel();
                        var awb = new Airwaybill(airwaybillViewModel);
                        var Reset = new ToolbarItem { Command = airwaybillViewModel.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                        var Save = new ToolbarItem { Command = airwaybillViewModel.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                        // A receiving person sees the airway bill without Save and Reset, so the
                        // tab is view only for that role.
                        if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                        {
                            this.ToolbarItems.Add(Save);
                            this.ToolbarItems.Add(Reset);
                        }
                        TabSource.Content = awb;
                    }
                    // Logout is added last and is not tied to any module's view model, so it is
                    // present on every tab.
                    var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    // The flag is cleared once per selection change, so it protects only the first
                    // selection that follows GetSelectedItem.
                    IsRaisedFromToolbar = false;
                    this.ToolbarItems.Add(logout);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Adding the tab
        /// </summary>
        /// <param name="HeaderTxt"></param>
        /// <param name="ImgNm"></param>
        /// <param name="ScreenName"></param>
        /// <returns></returns>
        public async Task AddTabMenu(string HeaderTxt, string ImgNm, string ScreenName)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Builds one header (an icon above a caption) and one initial page, then appends
                // the tab. The tab's position is therefore the order in which callers await this
                // method. Although the method is async, it contains no awaits and completes
                // synchronously.
                var newTab = new TabViewItem();
                newTab.HeaderText = HeaderTxt;
                tabView.Margin = new Thickness(0, 0, 0, 0);
                tabView.Padding = new Thickness(0, 0, 0, 0);
                var stackLayout = new StackLayout();
                // Connecting persons get six tabs; their headers are given a height of 60 instead
                // of 50.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                    stackLayout.HeightRequest = 60;
                else
                    stackLayout.HeightRequest = 50;
                stackLayout.Children.Add(new Image { Source = ImgNm, WidthRequest = 30, HeightRequest = 30, Margin = new Thickness(0, 0, 0, 0) });
                // Only the "Consignment Booking" caption gets a 70-wide label; every other caption
                // is limited to 45.
                if (HeaderTxt == "Consignment Booking")
                    stackLayout.Children.Add(new Label { Text = HeaderTxt, WidthRequest = 70, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 0, 0, 0) });
                else
                    stackLayout.Children.Add(new Label { Text = HeaderTxt, WidthRequest = 45, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 0, 0, 0) });
                newTab.Header = new TabViewHeaderItem { Content = stackLayout };
                // Screen names with no case here, such as "Offload", leave the tab with no content
                // until TabView_PropertyChanged fills it on selection.
                switch (ScreenName)
                {
                    case "ConsignmentBooking":
                        newTab.Content = new ConsignmentBooking();
                        break;
                    case "ConsignmentHistory":
                        newTab.Content = new ConsignmentHistory();
                        break;
                    case "ManifestBooking":
                        newTab.Content = new Manifest();
                        break;
                    case "UpdateStatus":
                        newTab.Content = new ScanAndUpdateStatus(false);
                        break;
                    case "Airwaybill":
                        newTab.Content = new Airwaybill(new AirwaybillViewModel());
                        break;
                }
                // An exception while building the tab is logged and the tab is not added, which
                // would shift the indexes that the toolbar methods depend on.
                tabView.Items.Add(newTab);
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// These commands are assigned inside the constructor's main-thread delegate. They are null
        /// until that delegate runs, so toolbar items built before then would have no command.
        /// </summary>
        public ICommand EditCommand { get; protected set; }
        public ICommand LogoutCommand { get; protected set; }
        public ICommand CreateNewCommand { get; protected set; }
        public ICommand NavigateHistoryCommand { get; protected set; }
        public ICommand GeneratePDFCommand { get; protected set; }
        public ICommand CreateNewManifestCommand { get; protected set; }
        public ICommand CreateNewAWBCommand { get; protected set; }
        /// <summary>
        /// Logout
        /// </summary>
        public async void Logout()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Nothing happens unless the user confirms.
                var ans = await DisplayAlert(Constants.Msg_Heading_Alert, Constants.Msg_Logout_Confirm, Constants.Msg_Options_Yes, Constants.Msg_Options_Cancel);
                if (ans)
                {
                    // Sends the stored user id to the device-details service with an empty
                    // deviceid and operation D before the local login flag is cleared.
                    using (ServiceHelper objSHpr = new ServiceHelper())
                    {
                        // Update when device id register  
                        objSHpr.GetWebServiceJsonResponse(Constants.Srv_SaveDeviceDetails + Application.Current.Properties[Constants.App_Prop_UserId] + "&deviceid=" + "&operation=D");
                    }
                    // The flag is stored as the string "false" and persisted straight away, so the
                    // next app start does not treat the user as logged in.
                    Application.Current.Properties[Constants.App_Prop_IsUserLoggedIn] = "false";
                    await Application.Current.SavePropertiesAsync();
                    // Inserting Login before this page and then popping leaves Login on the
                    // navigation stack in place of this page, so Back cannot return here.
                    Navigation.InsertPageBefore(new Login(), this);
                    await Navigation.PopAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Event for when the back button is pressed
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The confirmation dialog is queued, so this method returns true at once; in
                // Xamarin.Forms that value means the back press has been handled and the default
                // back navigation does not happen. The app closes its window only if the user
                // answers yes, after the properties are saved.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var answer = await DisplayAlert(Constants.Msg_Heading_Alert, Constants.Msg_ExitApp_Confirm, Constants.Msg_Options_Yes, Constants.Msg_Options_Cancel);
                    if (answer)
                    {
                        await Application.Current.SavePropertiesAsync();
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                    }
                });
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
            return true;
        }
        /// <summary>
        /// To show the selected record details
        /// </summary>
        private void GetSelectedItem()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The static selected ids are checked in a fixed order (consignment, then
                // manifest, then airway bill), and only the first one that is neither null nor -1
                // is opened. If none qualifies, nothing changes except that the loading indicator
                // is hidden.
                if (ConsignmentBookingViewModel.SelectedConsign_Id != null && ConsignmentBookingViewModel.SelectedConsign_Id != -1)
                {
                    // Recording the id and module here is what enables the Generate PDF item that
                    // this method may add.
                    SelectedListItemId = ConsignmentBookingViewModel.SelectedConsign_Id;
                    SelectedModule = "Consignment";
                    // Must be set before SelectedItem is changed below, so the selection handler
                    // does not replace the page for headers that check this flag.
                    IsRaisedFromToolbar = true;
                    var vm = new ConsignmentBookingViewModel();
                    var consignmentBooking = new ConsignmentBooking(vm);
                    // For Toolbar setting  
                    var Reset = new ToolbarItem { Command = CreateNewCommand, Icon = "CreateNew.png", Text = "New", Priority = 0, Order = ToolbarItemOrder.Default };
                    var Pickedup = new ToolbarItem { Command = vm.PickedupCommand, Icon = "Pickup.png", Text = "Pickup", Priority = 0, Order = ToolbarItemOrder.Default };
                    var Cancel = new ToolbarItem { Command = vm.CancelCommand, Icon = "Cancel.png", Text = "Cancel", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    var generate = new ToolbarItem { Command = GeneratePDFCommand, Text = "Generate PDF", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };

                    // Index 1 is the booking tab for every role except a receiving person. The
                    // content and toolbar are assigned after the selection, so anything the
                    // selection handler builds while the selection changes is replaced.
                    tabView.SelectedItem = tabView.Items[1];
                    tabView.Items[1].Content = consignmentBooking;
                    this.ToolbarItems.Clear();
                    // Example toolbars: a connecting person gets Save, New, Cancel (for a new
                    // booking), Generate PDF, Logout. A pickup person with a new booking gets New,
                    // Cancel, Pickup, Generate PDF, Logout. A delivery person gets only Logout.
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                    {
                        // Save
                        this.ToolbarItems.Add(Save);
                    }
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                    {
                        this.ToolbarItems.Add(Reset);
                        // vm.status is read from the view model created above. Cancel, and for a
                        // pickup person also Pickup and Generate PDF, appear only when it equals
                        // the new-booking status.
                        if (vm.status == Constants.NewBookingStatus)
                        {
                            this.ToolbarItems.Add(Cancel);
                            if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson)
                            {
                                this.ToolbarItems.Add(Pickedup);
                                this.ToolbarItems.Add(generate);
                            }
                        }
                        if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                        {
                            // Generate PDF 
                            this.ToolbarItems.Add(generate);
                        }
                    }
                    this.ToolbarItems.Add(logout);
                }
                else if (ManifestViewModel.Selected_Id != null && ManifestViewModel.Selected_Id != -1)
                {
                    // Index 2 is the Manifest Booking tab only in the connecting person's tab
                    // order.
                    SelectedListItemId = ManifestViewModel.Selected_Id;
                    SelectedModule = "Manifest";
                    IsRaisedFromToolbar = true;
                    var vm = new ManifestViewModel();
                    var manifest = new Manifest(vm);
                    var Reset = new ToolbarItem { Command = CreateNewManifestCommand, Icon = "CreateNew.png", Text = "New", Priority = 0, Order = ToolbarItemOrder.Default };
                    var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                    var generate = new ToolbarItem { Command = GeneratePDFCommand, Text = "Generate PDF", Priority = 0, Order = ToolbarItemOrder.Secondary };

                    tabView.SelectedItem = tabView.Items[2];
                    tabView.Items[2].Content = manifest;
                    this.ToolbarItems.Clear();
                    // Everyone except a receiving person gets New and Save. Generate PDF is added
                    // after Logout and only for a connecting person.
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                    {
                        this.ToolbarItems.Add(Reset);
                        this.ToolbarItems.Add(Save);
                    }
                    this.ToolbarItems.Add(logout);
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                    {
                        // Generate PDF 
                        this.ToolbarItems.Add(generate);
                    }
                }
                else if (AirwaybillViewModel.Selected_Id != null && AirwaybillViewModel.Selected_Id != -1)
                {
                    // The airway bill tab sits at index 5 for a connecting person and at index 1
                    // for a receiving person. The branch below picks the index by role to match.
                    SelectedListItemId = AirwaybillViewModel.Selected_Id;
                    SelectedModule = "AWB";
                    IsRaisedFromToolbar = true;
                    var vm = new AirwaybillViewModel();
                    var awb = new Airwaybill(vm);
                    var Reset = new ToolbarItem { Command = CreateNewAWBCommand, Icon = "CreateNew.png", Text = "New", Priority = 0, Order = ToolbarItemOrder.Default };
                    var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                    var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    var generate = new ToolbarItem { Command = GeneratePDFCommand, Text = "Generate PDF", Priority = 0, Order = ToolbarItemOrder.Secondary };
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                    {
                        tabView.SelectedItem = tabView.Items[5];
                        tabView.Items[5].Content = awb;
                        this.ToolbarItems.Clear();
                        this.ToolbarItems.Add(Reset);
                        this.ToolbarItems.Add(Save);
                    }
                    else
                    {
                        // A receiving person gets the airway bill with no New or Save, leaving
                        // only Logout on the toolbar.
                        tabView.SelectedItem = tabView.Items[1];
                        tabView.Items[1].Content = awb;
                        this.ToolbarItems.Clear();
                    }
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                    {
                        // Generate PDF 
                        this.ToolbarItems.Add(generate);
                    }
                    this.ToolbarItems.Add(logout);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Load the history
        /// </summary>
        private void Navigate()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Index 0 is the history-type tab for every role. Its page is replaced with a new
                // ConsignmentHistory, and the toolbar is reduced to Logout.
                tabView.SelectedItem = tabView.Items[0];
                var data = tabView.SelectedItem as TabViewItem;
                this.Title = data.HeaderText;
                this.ToolbarItems.Clear();
                var consignmenthistory = new ConsignmentHistory();
                var conviewmodel = new ConsignmentHistoryViewModel();
                data.Content = consignmenthistory;
                var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                // Clearing the flag here means the next selection rebuilds pages normally, even if
                // GetSelectedItem set it and no selection change followed.
                IsRaisedFromToolbar = false;
                this.ToolbarItems.Add(logout);
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Airwaybill booking
        /// </summary>
        private async void CreateNewAWBBooking()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Jumps to the airway bill tab with a blank view model, so it relies on index 5
                // being the connecting person's Airway Bill tab. Reset and Save are added unless
                // the user is a delivery person, then Logout.
                var vm = new AirwaybillViewModel();
                var awb = new Airwaybill(vm);
                var Reset = new ToolbarItem { Command = vm.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                tabView.SelectedItem = tabView.Items[5];
                tabView.Items[5].Content = awb;
                this.ToolbarItems.Clear();
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                {
                    this.ToolbarItems.Add(Reset);
                    this.ToolbarItems.Add(Save);
                }
                this.ToolbarItems.Add(logout);
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// To create new manifest booking
        /// </summary>
        private async void CreateNewManifestBooking()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Opens a blank manifest on index 2, the connecting person's Manifest Booking tab,
                // replacing any manifest shown there. The toolbar becomes Reset, Save and Logout
                // unless the user is a delivery person.
                var vm = new ManifestViewModel();
                var manifest = new Manifest(vm);
                var Reset = new ToolbarItem { Command = vm.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                tabView.SelectedItem = tabView.Items[2];
                tabView.Items[2].Content = manifest;
                this.ToolbarItems.Clear();
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                {
                    this.ToolbarItems.Add(Reset);
                    this.ToolbarItems.Add(Save);
                }
                this.ToolbarItems.Add(logout);
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// To Create New Booking
        /// </summary>
        private async void CreateNewBooking()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var vm = new ConsignmentBookingViewModel();
                // Both edit flags are set before the view model is handed to the page, so the new
                // booking form starts fully editable, including the volume fields.
                vm.IsEditable = true;
                vm.IsVolEditable = true;
                var consignmentBooking = new ConsignmentBooking(vm);
                var Reset = new ToolbarItem { Command = vm.ResetCommand, Icon = "Reset.png", Text = "Reset", Priority = 0, Order = ToolbarItemOrder.Default };
                var Save = new ToolbarItem { Command = vm.SaveCommand, Icon = "Save.png", Text = "Save", Priority = 0, Order = ToolbarItemOrder.Default };
                var logout = new ToolbarItem { Command = LogoutCommand, Text = "Logout", Priority = 0, Order = ToolbarItemOrder.Secondary };
                // Index 1 is the booking tab in every role order except a receiving person's. The
                // toolbar is rebuilt as Reset, Save and Logout, with Reset and Save left out for a
                // delivery person.
                tabView.SelectedItem = tabView.Items[1];
                tabView.Items[1].Content = consignmentBooking;
                this.ToolbarItems.Clear();
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                {
                    this.ToolbarItems.Add(Reset);
                    this.ToolbarItems.Add(Save);
                }
                this.ToolbarItems.Add(logout);
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// To Generate the PDF
        /// </summary>
        private async void PDFGenerate()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // SelectedListItemId stays -1 until GetSelectedItem has found a record, so the PDF
                // command does nothing before a record has been opened.
                if (SelectedListItemId != -1)
                {
                    await GeneratePDFFile(SelectedListItemId, SelectedModule);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Pdf Generation
        /// </summary>
        /// <param name="SelectedListItemId"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        private async Task GeneratePDFFile(long? SelectedListItemId, string Type)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The storage permission is checked and requested before any download is made.
                await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                await CheckPermission.CheckPermissions(Permission.Storage);
                // The download and file write run on a worker thread; any exception is passed back
                // through the await to the catch below. The loading indicator shown inside the
                // task is hidden in the finally block once the task has ended, whether it
                // succeeded or failed.
                await Task.Run(() =>
                {
                    UserDialogs.Instance.ShowLoading("Loading...");

                    using (ServiceHelper objSHpr = new ServiceHelper())
                    {
                        // The PDF request combines the record id and the module type, for example
                        // id 42 with type "Manifest", and returns the file as raw bytes.
                        byte[] bytearr = objSHpr.GetWebServiceStreamResponse(Constants.Srv_GetManifestPDFStream + SelectedListItemId + "&Type=" + Type);
                        var systemHelper = Xamarin.Forms.DependencyService.Get<ISystemHelper>();
                        // The file name is the record id in the temporary directory, so id 42
                        // becomes "42.pdf". Asking for the same record again overwrites the
                        // earlier file.
                        string sPath = Path.Combine(systemHelper.GetTemporaryDirectory(), $"{SelectedListItemId}.pdf");
                        // Deleting an existing file first is required because FileMode.CreateNew
                        // throws if the path already exists.
                        if (File.Exists(sPath))
                        {
                            File.Delete(sPath);
                        }
                        using (FileStream fs = new FileStream(sPath, FileMode.CreateNew, FileAccess.Write))
                        {
                            fs.Write(bytearr, 0, bytearr.Length);
                        }
                        // The file stream is closed by the using block before the viewer is asked
                        // to open the path, so the PDF is fully written.
                        systemHelper.OpenPdf(sPath);
                    }
                });
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }
        /// <summary>
        /// To get corresponding consignment record
        /// </summary>
        /// <param name="SelectedConsign_Id"></param>
        /// <returns></returns>
        public ConsignmentBookingViewModel GetConsignmentRecordDetails(long? SelectedConsign_Id)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            // The caller receives a new empty view model when the response is empty or whitespace,
            // or when the request or deserialization throws. Otherwise it receives the object
            // deserialized from the service's JSON for the given consignment id.
            ConsignmentBookingViewModel objconsignment = new ConsignmentBookingViewModel();
            try
            {
                using (ServiceHelper objSHpr = new ServiceHelper())
                {
                    string jsonSource = objSHpr.GetWebServiceJsonResponse(Constants.Srv_GetConsgRecDetails + SelectedConsign_Id);
                    if (!string.IsNullOrWhiteSpace(jsonSource))
                    {
                        objconsignment = JsonConvert.DeserializeObject<ConsignmentBookingViewModel>(jsonSource);
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
            // Errors are logged, not thrown, so callers cannot tell an empty record from a failed
            // request.
            return objconsignment;
        }


    }
}
