/*
 * Code-behind for a history view whose layout and selection handling depend on the signed-in user
 * type, read from Application.Current.Properties. The constructor attaches a
 * ConsignmentHistoryViewModel, builds the XAML, then enlarges the grid row that belongs to that
 * user type. When a list selection changes, the chosen record's id goes into a static field on a
 * view model. The landing page at the top of the navigation stack is then told, on the main
 * thread, to run its EditCommand. For the connecting-person role, a slide control decides which of
 * three lists is shown and which one a selection is read from.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using ValvoLix.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentHistory : ContentView
    {
        public ICommand EditCommand { get; protected set; }

        /// <summary>
        /// Writes the entry and exit trace lines that bracket the constructor and each handler.
        /// </summary>
        public LoggerHelper ObjLogger = new LoggerHelper();

        /// <summary>
        /// Records caught exceptions, together with the class name, user id and the name of the
        /// failing method.
        /// </summary>
        ServiceHelper objSerHpr = new ServiceHelper();
        public ConsignmentHistory()
        {
            // The entry trace sits outside the try, so it is written even when the setup below
            // fails.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                // The view model is set before InitializeComponent, so bindings created while the
                // XAML loads can resolve against it at once.
                BindingContext = new ConsignmentHistoryViewModel();

                // Fills the named element fields such as StkCustomer and SliderGrid. The row
                // adjustments below depend on this having run first.
                InitializeComponent();

                // The Properties indexer throws if the user-type key is absent. That exception is
                // caught below and logged, and the layout is left as the XAML defines it. An
                // unmatched user type also leaves the layout unchanged.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                {
                    // A star row takes a share of the leftover space in proportion to its weight
                    // among star rows. A weight of 100 makes this role's row dominate the layout.
                    StkCustomer.Height = new GridLength(100, GridUnitType.Star);
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson)
                {
                    StkPickup.Height = new GridLength(100, GridUnitType.Star);
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                {
                    // The connecting-person role gets a 75-unit slider strip and a fixed 75-unit
                    // header row. The 450-star weight gives the row holding its three lists most
                    // of the remaining height.
                    SliderGrid.HeightRequest = 75;
                    RowConnectingHead.Height = new GridLength(75, GridUnitType.Absolute);
                    StkConnectingPerson1.Height = new GridLength(450, GridUnitType.Star);
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                {
                    StkDeliveryPerson.Height = new GridLength(100, GridUnitType.Star);
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                {
                    StkReceivingPerson.Height = new GridLength(100, GridUnitType.Star);
                }

            }
            catch (Exception ex)
            {
                // A failure is logged with the error type instead of being rethrown, so the view
                // is still constructed, possibly with its default row sizes.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }



        /// <summary>
        /// Each role has its own list. The same handler stores the selected record's id in a static
        /// view-model field that the edit flow reads later. It returns without action when that
        /// role's list has no selection.
        /// </summary>
        private async void ConsList_SelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                {
                    if (ConsList.SelectedItem != null)
                    {
                        // The selected item is cast to ConsRecordDet. Items of any other type
                        // throw, and that exception is caught and logged below.
                        ConsignmentBookingViewModel.SelectedConsign_Id = ((ConsRecordDet)ConsList.SelectedItem).consignment_id;

                        // The edit is queued on the main thread, so this handler finishes and
                        // writes its exit trace before the command runs. Exceptions inside the
                        // queued action are outside this try.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // LastOrDefault yields null on an empty navigation stack, which the
                            // check below skips.
                            LandingPage landing = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                            if (landing != null)
                            {
                                landing.EditCommand.Execute(null);
                            }
                        });

                    }
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson)
                {
                    if (PickupList.SelectedItem != null)
                    {
                        ConsignmentBookingViewModel.SelectedConsign_Id = ((PickupDetails)PickupList.SelectedItem).consignment_id;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            LandingPage landing = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                            if (landing != null)
                            {
                                landing.EditCommand.Execute(null);
                            }
                        });

                    }
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson)
                {
                    // Only the list matching the current slide index (0 consignments, 1 manifests,
                    // 2 airwaybills) is read. A selection left in a hidden list is ignored.
                    if (ConsignmentList.SelectedItem != null && slideView.SelectedIndex == 0)
                    {
                        ConsignmentBookingViewModel.SelectedConsign_Id = ((ConsRecordDet)ConsignmentList.SelectedItem).consignment_id;
                    }
                    else if (ManifestList.SelectedItem != null && slideView.SelectedIndex == 1)
                    {
                        ManifestViewModel.Selected_Id = ((ManifestRecordDet)ManifestList.SelectedItem).manifest_id;

                    }
                    else if (AWBList.SelectedItem != null && slideView.SelectedIndex == 2)
                    {
                        AirwaybillViewModel.Selected_Id = ((mobile_awbhistory)AWBList.SelectedItem).airwaybill_id;
                        
                    }
                    else
                    {
                        // Reached when no list fits the current slide. The method returns before
                        // the exit trace is written and before the edit command is queued.
                        return;
                    }

                    // Runs only when a list matched the current slide, so the landing page's edit
                    // command opens the record just selected.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        LandingPage landing = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                        if (landing != null)
                        {
                            if (landing != null)
                            {
                                landing.EditCommand.Execute(null);
                            }
                        }
                    });
                   
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                {
                    if (DeliveryList.SelectedItem != null)
                    {
                        // Delivery items are cast to PickupDetails, the same type the pickup list
                        // uses.
                        ConsignmentBookingViewModel.SelectedConsign_Id = ((PickupDetails)DeliveryList.SelectedItem).consignment_id;

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            LandingPage landing = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                            if (landing != null)
                            {
                                landing.EditCommand.Execute(null);
                            }
                        });

                    }
                }
                else if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                {
                    if (AWBReceivingList.SelectedItem != null)
                    {
                        // The receiving role stores an airwaybill id rather than a consignment id,
                        // so the landing page's edit command acts on airwaybill selection.
                        AirwaybillViewModel.Selected_Id = ((mobile_awbhistory)AWBReceivingList.SelectedItem).airwaybill_id;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            LandingPage landing = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                            if (landing != null)
                            {
                                landing.EditCommand.Execute(null);
                            }
                        });

                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The exit trace below still runs.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        private void SlideView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Other property notifications from the slide control are ignored.
                if (e.PropertyName == "SelectedIndex")
                {
                    // Exactly one of the three connecting-person lists is visible after each
                    // branch. This keeps the visible list in step with the index the selection
                    // handler checks.
                    if (slideView.SelectedIndex == 1)
                    {
                        ManifestList.IsVisible = true;
                        ConsignmentList.IsVisible = false;
                        AWBList.IsVisible = false;

                    }
                    else if (slideView.SelectedIndex == 2)
                    {
                        ManifestList.IsVisible = false;
                        ConsignmentList.IsVisible = false;
                        AWBList.IsVisible = true;
                    }
                    else
                    {
                        // Index 0 and any index other than 1 or 2 fall back to showing the
                        // consignment list.
                        ManifestList.IsVisible = false;
                        ConsignmentList.IsVisible = true;
                        AWBList.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only. This handler writes no exit trace on any path.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }
        }



    }
}
