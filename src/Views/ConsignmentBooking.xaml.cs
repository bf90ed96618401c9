/*
 * Code-behind for a consignment booking form that adapts its layout to the signed-in user's role,
 * then binds the view model. The constructor reads the user type from
 * Application.Current.Properties. It collapses or restores grid rows and toggles the origin and
 * booking-date controls. It shows consignor rows for four roles. When the view model has no real
 * consignment number, it seeds new-booking defaults. It then sets the binding context and routes
 * the view model's NavigateToHistory event to this view. Entry and exit are logged around a try
 * block that reports failures through the service helper.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using ValvoLix.Helper;
using ValvoLix.Helpers;
using ValvoLix.ViewModel;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.DataGrid;
using System.Collections.ObjectModel;
using System.Reflection;
using Xamarin.Forms;

namespace ValvoLix.Views
{
    /// <summary>
    /// Class for ConsignmentBooking
    /// </summary>
    public partial class ConsignmentBooking : ContentView
    {
        /// <summary>
        /// Used only in the catch block, where it sends the formatted exception to the application
        /// log together with the class name, user id and method name.
        /// </summary>
        ServiceHelper objSerHpr = new ServiceHelper();
        ConsignmentBookingViewModel vm = new ConsignmentBookingViewModel();
        /// <summary>
        /// Writes the entry and exit log lines of the constructor and formats caught exceptions
        /// into the message that objSerHpr sends.
        /// </summary>
        public LoggerHelper ObjLogger = new LoggerHelper();
        List<SetVisiblity> LstTextboxId = new List<SetVisiblity>();
        List<SetVisiblity> LstPickerId = new List<SetVisiblity>();
        List<SetVisiblity> LstEditorId = new List<SetVisiblity>();

        /// <summary>
        /// Function to show the Consignment details
        /// </summary>
        public ConsignmentBooking(ConsignmentBookingViewModel objvm)
        {
            // The entry log sits outside the try. It pairs with the exit log at the end, which
            // runs whether or not the try body failed, because the catch does not rethrow.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Must run before anything else in the try. CommonGrid, the label and picker
                // looked up by name, and every Row* definition are created here, so touching them
                // earlier would fail.
                InitializeComponent();

                // The indexer throws if the user-type key is missing, and ToString throws if its
                // value is null. Either exception jumps to the catch, which skips the binding at
                // the end of the try. A delivery person gets a reduced form: the origin and
                // booking-date controls are hidden, and the rows below are collapsed.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                {
                    ((Label)CommonGrid.FindByName("lblOrigin")).IsVisible = false;
                    ((Picker)CommonGrid.FindByName("Origin")).IsVisible = false;
                    ((Label)CommonGrid.FindByName("lblBookingDt")).IsVisible = false;
                    ((RadEntry)CommonGrid.FindByName("BookingDt")).IsVisible = false;
                    // A height of 0 with GridUnitType.Absolute collapses the row so its content
                    // takes no space. This list must stay in step with the restore list in the
                    // else branch; a row added to only one list keeps its XAML height for the
                    // other roles.
                    Row2.Height = new GridLength(0, GridUnitType.Absolute);
                    Row3.Height = new GridLength(0, GridUnitType.Absolute);
                    Row8.Height = new GridLength(0, GridUnitType.Absolute);
                    Row9.Height = new GridLength(0, GridUnitType.Absolute);
                    RowVolGrid.Height = new GridLength(0, GridUnitType.Absolute);
                    Row40.Height = new GridLength(0, GridUnitType.Absolute);
                    Row41.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowchrgweight.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowchrgweight1.Height = new GridLength(0, GridUnitType.Absolute);
                    Row47.Height = new GridLength(0, GridUnitType.Absolute);
                    Row48.Height = new GridLength(0, GridUnitType.Absolute);
                    Row49.Height = new GridLength(0, GridUnitType.Absolute);
                    Row50.Height = new GridLength(0, GridUnitType.Absolute);
                    Row51.Height = new GridLength(0, GridUnitType.Absolute);
                    Row52.Height = new GridLength(0, GridUnitType.Absolute);
                    Row53.Height = new GridLength(0, GridUnitType.Absolute);
                    Row54.Height = new GridLength(0, GridUnitType.Absolute);
                    Row63.Height = new GridLength(0, GridUnitType.Absolute);
                    Row64.Height = new GridLength(0, GridUnitType.Absolute);
                    RowTransportCharges.Height = new GridLength(0, GridUnitType.Absolute);
                    RowTransportCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                    RowOpenDeliveryCharges.Height = new GridLength(0, GridUnitType.Absolute);
                    RowOpenDeliveryCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                    RowHandlingCharges.Height = new GridLength(0, GridUnitType.Absolute);
                    RowHandlingCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                    RowReturnCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                    RowReturnCharges.Height = new GridLength(0, GridUnitType.Absolute);
                    RowDetentionCharges.Height = new GridLength(0, GridUnitType.Absolute);
                    RowDetentionCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                    Row12.Height = new GridLength(0, GridUnitType.Absolute);
                    Row13.Height = new GridLength(0, GridUnitType.Absolute);
                    Row14.Height = new GridLength(0, GridUnitType.Absolute);
                    Row15.Height = new GridLength(0, GridUnitType.Absolute);
                    Row16.Height = new GridLength(0, GridUnitType.Absolute);
                    Row17.Height = new GridLength(0, GridUnitType.Absolute);
                    Row28.Height = new GridLength(0, GridUnitType.Absolute);
                    Row29.Height = new GridLength(0, GridUnitType.Absolute);
                    Row30.Height = new GridLength(0, GridUnitType.Absolute);
                    Row31.Height = new GridLength(0, GridUnitType.Absolute);
                    Row32.Height = new GridLength(0, GridUnitType.Absolute);
                    Row33.Height = new GridLength(0, GridUnitType.Absolute);
                    Row34.Height = new GridLength(0, GridUnitType.Absolute);
                    Row35.Height = new GridLength(0, GridUnitType.Absolute);
                    Row36.Height = new GridLength(0, GridUnitType.Absolute);
                    Row37.Height = new GridLength(0, GridUnitType.Absolute);
                    Row38.Height = new GridLength(0, GridUnitType.Absolute);
                    Row39.Height = new GridLength(0, GridUnitType.Absolute);
                    Row45.Height = new GridLength(0, GridUnitType.Absolute);
                    Row46.Height = new GridLength(0, GridUnitType.Absolute);
                    Row55.Height = new GridLength(0, GridUnitType.Absolute);
                    Row56.Height = new GridLength(0, GridUnitType.Absolute);
                    Row57.Height = new GridLength(0, GridUnitType.Absolute);
                    Row58.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowdeldate.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowdeldate1.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowdelper.Height = new GridLength(0, GridUnitType.Absolute);
                    Rowdelper1.Height = new GridLength(0, GridUnitType.Absolute);
                }
                else
                {
                    ((Label)CommonGrid.FindByName("lblBookingDt")).IsVisible = true;
                    ((RadEntry)CommonGrid.FindByName("BookingDt")).IsVisible = true;
                    ((Label)CommonGrid.FindByName("lblOrigin")).IsVisible = true;
                    ((Picker)CommonGrid.FindByName("Origin")).IsVisible = true;
                    // Every other role gets the collapsed rows back at a fixed 37 units each.
                    // Row40 is the only exception in this list.
                    Row2.Height = new GridLength(37, GridUnitType.Absolute);
                    Row3.Height = new GridLength(37, GridUnitType.Absolute);
                    Row8.Height = new GridLength(37, GridUnitType.Absolute);
                    Row9.Height = new GridLength(37, GridUnitType.Absolute);
                    RowVolGrid.Height = new GridLength(37, GridUnitType.Absolute);
                    // Row40 is restored to 150 units rather than 37, so it is the one row here
                    // with a taller fixed height.
                    Row40.Height = new GridLength(150, GridUnitType.Absolute);
                    Row41.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowchrgweight.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowchrgweight1.Height = new GridLength(37, GridUnitType.Absolute);
                    Row47.Height = new GridLength(37, GridUnitType.Absolute);
                    Row48.Height = new GridLength(37, GridUnitType.Absolute);
                    Row49.Height = new GridLength(37, GridUnitType.Absolute);
                    Row50.Height = new GridLength(37, GridUnitType.Absolute);
                    Row51.Height = new GridLength(37, GridUnitType.Absolute);
                    Row52.Height = new GridLength(37, GridUnitType.Absolute);
                    Row53.Height = new GridLength(37, GridUnitType.Absolute);
                    Row54.Height = new GridLength(37, GridUnitType.Absolute);
                    Row63.Height = new GridLength(37, GridUnitType.Absolute);
                    Row64.Height = new GridLength(37, GridUnitType.Absolute);
                    RowTransportCharges.Height = new GridLength(37, GridUnitType.Absolute);
                    RowTransportCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                    RowOpenDeliveryCharges.Height = new GridLength(37, GridUnitType.Absolute);
                    RowOpenDeliveryCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                    RowHandlingCharges.Height = new GridLength(37, GridUnitType.Absolute);
                    RowHandlingCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                    RowReturnCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                    RowReturnCharges.Height = new GridLength(37, GridUnitType.Absolute);
                    RowDetentionCharges.Height = new GridLength(37, GridUnitType.Absolute);
                    RowDetentionCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                    Row12.Height = new GridLength(37, GridUnitType.Absolute);
                    Row13.Height = new GridLength(37, GridUnitType.Absolute);
                    Row14.Height = new GridLength(37, GridUnitType.Absolute);
                    Row15.Height = new GridLength(37, GridUnitType.Absolute);
                    Row16.Height = new GridLength(37, GridUnitType.Absolute);
                    Row17.Height = new GridLength(37, GridUnitType.Absolute);
                    Row28.Height = new GridLength(37, GridUnitType.Absolute);
                    Row29.Height = new GridLength(37, GridUnitType.Absolute);
                    Row30.Height = new GridLength(37, GridUnitType.Absolute);
                    Row31.Height = new GridLength(37, GridUnitType.Absolute);
                    Row32.Height = new GridLength(37, GridUnitType.Absolute);
                    Row33.Height = new GridLength(37, GridUnitType.Absolute);
                    Row34.Height = new GridLength(37, GridUnitType.Absolute);
                    Row35.Height = new GridLength(37, GridUnitType.Absolute);
                    Row36.Height = new GridLength(37, GridUnitType.Absolute);
                    Row37.Height = new GridLength(37, GridUnitType.Absolute);
                    Row38.Height = new GridLength(37, GridUnitType.Absolute);
                    Row39.Height = new GridLength(37, GridUnitType.Absolute);
                    Row45.Height = new GridLength(37, GridUnitType.Absolute);
                    Row46.Height = new GridLength(37, GridUnitType.Absolute);
                    Row55.Height = new GridLength(37, GridUnitType.Absolute);
                    Row56.Height = new GridLength(37, GridUnitType.Absolute);
                    Row57.Height = new GridLength(37, GridUnitType.Absolute);
                    Row58.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowdeldate.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowdeldate1.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowdelper.Height = new GridLength(37, GridUnitType.Absolute);
                    Rowdelper1.Height = new GridLength(37, GridUnitType.Absolute);
                }

                // The user-type property is read and converted once per comparison. Pickup,
                // connecting, delivery and customer users see the consignor rows. So a delivery
                // person, whose other rows were collapsed above, still sees the consignor section.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                {
                    // Each of the four consignor rows gets the same 37-unit height used for the
                    // other visible rows.
                    RowConsignor.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPicker.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPh.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPh1.Height = new GridLength(37, GridUnitType.Absolute);
                }
                else
                {
                    // Any role not in the four-way test above has the consignor section collapsed
                    // to zero height.
                    RowConsignor.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPicker.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPh.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPh1.Height = new GridLength(0, GridUnitType.Absolute);
                }

                // Three values count as a new booking: null, empty, or "0". For example, "0" takes
                // this branch and gets defaults, while "125" skips it and keeps whatever the view
                // model already holds.
                if (objvm.consignment_number == null || objvm.consignment_number == "" || objvm.consignment_number == "0")
                {
                    // The logged-in user's id becomes the consignor. Convert.ToInt32 throws
                    // FormatException for a non-numeric id, which lands in the catch and leaves
                    // the view unbound.
                    objvm.consignor_id = Convert.ToInt32(Application.Current.Properties[Constants.App_Prop_UserId].ToString());
                    // Uses the device's local time, not UTC, as the booking date.
                    objvm.booking_date = System.DateTime.Now;
                    // A new booking starts in the status given by Constants.NewBookingStatus.
                    objvm.status = Constants.NewBookingStatus;
                    // The bound form gets a fresh volumetric grid.
                    objvm.GridSource =new ObservableCollection<VolumetricGridSelection>() ;
                    objvm.is_volumetric = "Yes";
                    // Chargeable weight is stored as a string, so the default is "0" rather than a
                    // number.
                    objvm.chargable_weight = "0";
                    // Only the delivery-person role gets a new booking with IsEditable false;
                    // every other role can edit it.
                    if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                    {
                        objvm.IsEditable =false;
                    }
                    else
                    {
                        objvm.IsEditable = true;
                    }
                    objvm.is_volumetric = "Yes";
                    // Other charges default to "Yes" for a new booking, as volumetric entry does.
                    objvm.isother_charges = "Yes";
                }
                
                // The binding context is set only after the defaults are seeded. Bindings
                // therefore read the final values at once, without a second round of change
                // notifications. If anything above throws, this line is never reached.
                this.BindingContext = objvm;
                
                // The view model raises NavigateToHistory and this view performs the navigation.
                // Each construction adds another handler to the objvm instance it receives.
                objvm.NavigateToHistory += () =>
                {
                    NavigateToHistory();
                };

            }
            catch (Exception Ex)
            {
                // The exception is logged and not rethrown, so the view is still created, possibly
                // without a binding context. Called from a constructor,
                // MethodBase.GetCurrentMethod().Name yields ".ctor".
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(Ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            // The exit log is written on both the success and the failure path, so every entry
            // line has a matching exit line.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
}
