/*
 * Keeps a consignment booking screen's rate, amount and volumetric weight in step with what the
 * user enters, using the ConsignmentBookingViewModel held in BindingContext as the shared state.
 * When a carrier or consignor picker loses focus, a basic rate is fetched from a web service, and
 * calculateamount then turns weight and rate into basic, GST and total amounts. Volumetric rows
 * live in grdData's ObservableCollection; the update button checks that their piece counts add up,
 * sums a charged weight into Chrgweight and recomputes the rate and amounts. Other handlers colour
 * the matching labels on focus, cap entry lengths, and show or hide rows from Yes/No pickers. Most
 * methods catch their own exceptions and pass them to insertlogfromMobile rather than letting them
 * propagate.
 */
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace ValvoLix.Views
{
    public partial class ConsignmentBooking : ContentView
    {
        /// <summary>
        /// Fetches the basic rate for the current route, then always calls calculateamount unless
        /// an exception is thrown. With consoleordirect "C", one rate comes back as a JSON string.
        /// With "D", a list of direct tariff rows goes into DirectTarrifData and the rate is left
        /// alone. basic_rate starts at 1, and that value stays when a route key or consignor is
        /// null, when the mode is neither "C" nor "D", when the mode is "D", or when the console
        /// reply is blank.
        /// </summary>
        public void getbasicrate()
        {
            decimal? basicrate = 1;
            ConsignmentBookingViewModel proj = this.BindingContext as ConsignmentBookingViewModel;
            proj.basic_rate = basicrate;

            // The list is reset on every call, so tariff rows from an earlier direct lookup are
            // gone whenever this call takes the console path or skips the request.
            proj.DirectTarrifData = new List<DirectTariffDetailsGridSelection>();
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                // Carrier, origin and destination must all be set, and the consignor below as
                // well; otherwise no request is made and only the amount is recomputed with the
                // default rate.
                if (proj.carriernumber != null && proj.originCode != null && proj.destinationCode != null)
                {
                    if (proj.consignor_id != null)
                    {
                        using (ServiceHelper ObjHlp = new ServiceHelper())
                        {

                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                            String URLPatameters = "";

                            if (proj.consoleordirect == "C")
                            {
                                // The query is built by string concatenation in the form
                                // carrierno=…&origin=…&destination=…&consignorid=…, appended
                                // straight to the service constant.
                                URLPatameters = Constants.Srv_GetBasicRateForConsole + "carrierno=" + proj.carriernumber + "&origin=" + proj.originCode + "&destination=" + proj.destinationCode + "&consignorid=" + proj.consignor_id;

                                string res_bsrate = ObjHlp.GetWebServiceJsonResponse(URLPatameters);
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);

                                if (!string.IsNullOrWhiteSpace(res_bsrate))
                                {
                                    // The body is a JSON-encoded string, so it is deserialized to
                                    // string first. A reply of "\"12.5\"" gives "12.5", which
                                    // Convert.ToDecimal then parses using the current culture.
                                    String basic_rates = JsonConvert.DeserializeObject<string>(res_bsrate);

                                    if (basic_rates != "")
                                    {
                                        proj.BasicratefromDB = Convert.ToDecimal(basic_rates);
                                    }
                                    else
                                    {
                                        proj.BasicratefromDB = null;
                                        proj.basic_rate = null;
                                    }
                                    // This runs after both branches, so basic_rate always mirrors
                                    // BasicratefromDB here. An empty answer leaves the rate null,
                                    // and calculateamount then skips the amount.
                                    proj.basic_rate = proj.BasicratefromDB;

                                }
                            }
                            else if (proj.consoleordirect == "D")
                            {
                                string resDir = "";
                                // For direct bookings only the carrier number is appended; origin,
                                // destination and consignor are not sent.
                                URLPatameters = Constants.Srv_GetCarrierDetailsDirect + proj.carriernumber;
                                resDir = ObjHlp.GetWebServiceJsonResponse(URLPatameters);

                                if (!string.IsNullOrWhiteSpace(resDir))
                                {
                                    // The whole reply replaces DirectTarrifData; a JSON parse
                                    // error jumps to the catch block, and the amount is not
                                    // recomputed.
                                    proj.DirectTarrifData = JsonConvert.DeserializeObject<List<DirectTariffDetailsGridSelection>>(resDir);

                                }

                            }

                        }



                    }
                }

                // The same view model is put back and the amounts are recomputed, so the screen
                // follows whatever rate the branches above left.
                this.BindingContext = proj;
                calculateamount();

            }
            catch (Exception ex)
            {

                // The failure is sent to the remote log and swallowed; the exit log below is still
                // written.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }

        /// <summary>
        /// Computes basic_amount = total_weight × basic_rate, adds 18% GST to get total_amount, and
        /// stores 18 in gst_amount. Example: total_weight "10" and basic_rate 50 give basic_amount
        /// 500, GST 90 and total_amount 590. If the weight is null or empty, or the rate is null,
        /// the three view-model amounts keep their earlier values.
        /// </summary>
        public void calculateamount()
        {
            int GST = 18;
            try
            {
                ConsignmentBookingViewModel proj = this.BindingContext as ConsignmentBookingViewModel;

                decimal? basicrate = proj.basic_rate;

                // Both amount labels are blanked first. When the guard below fails, or the
                // conversion throws, they are not filled again by this method.
                TotalAmount.Text = "";
                BasicAmount.Text = "";

                if (proj.total_weight != null && proj.total_weight != "" && basicrate != null)
                {
                    // total_weight is a string; non-numeric text makes Convert.ToDecimal throw,
                    // the catch logs it, and the amounts set on an earlier run remain.
                    proj.basic_amount = Convert.ToDecimal(proj.total_weight) * Convert.ToDecimal(basicrate);
                    // The rate is applied as the literal 0.18, while gst_amount stores GST (18)
                    // separately, so changing the rate means changing both places.
                    decimal? GSTAmt = proj.basic_amount * Convert.ToDecimal(0.18);
                    proj.total_amount = proj.basic_amount + GSTAmt;
                    proj.gst_amount = GST;
                }

                this.BindingContext = proj;
            }
            catch (Exception ex)
            {

                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// PropertyChanged fires for every property of the control. Only Text changes trigger a
        /// recompute, and only while a ConsignmentBookingViewModel is bound.
        /// </summary>
        private void OnCalcAmount(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text" && BindingContext is ConsignmentBookingViewModel)
                calculateamount();
        }

        /// <summary>
        /// Same filter and recompute as OnCalcAmount; the charge fields it is attached to feed no
        /// separate calculation here.
        /// </summary>
        private void OnCalcAmount_OtherCharges(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text" && BindingContext is ConsignmentBookingViewModel)
                calculateamount();
        }

        /// <summary>
        /// Highlights the label whose name is "lbl" plus the picker's ClassId. A missing label or a
        /// sender that is not a Picker ends in a logged exception, not a crash.
        /// </summary>
        private void Picker_Focused(object sender, FocusEventArgs e)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                string pName = String.Empty;
                string pID = String.Empty;
                Picker pk = sender as Picker;
                string ctrlName = pk.ClassId.ToString();

                var label1 = (Label)CommonGrid.FindByName("lbl" + pk.ClassId);
                label1.TextColor = Constants.FocusColor;

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }


        /// <summary>
        /// Restores the label colour, then runs follow-up work chosen by the picker's ClassId. More
        /// than one block can run for the same picker: "Consignors" both refreshes the rate and
        /// loads the contact number.
        /// </summary>
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                string pName = String.Empty;
                string pID = String.Empty;
                Picker pk = sender as Picker;
                string ctrlName = pk.ClassId.ToString();
                var label1 = (Label)CommonGrid.FindByName("lbl" + pk.ClassId);
                label1.TextColor = Constants.UnFocusColor;

                if (ctrlName == "Modeofpayment")
                {
                    ConsignmentBookingViewModel vm = this.BindingContext as ConsignmentBookingViewModel;
                    // Leaving the payment picker sets basic_rate back to the last fetched rate,
                    // dropping any other value it held, and recomputes the amounts.
                    vm.basic_rate = vm.BasicratefromDB;

                    this.BindingContext = vm;

                    calculateamount();
                }

                if (ctrlName == "CarrierNo" || ctrlName == "Consignors")
                {
                    // The order matters: the route rate is fetched first, then
                    // getbasicratebyweight runs, and calculateamount is last so the amounts use
                    // whichever rate those calls left in the view model.
                    getbasicrate();

                    getbasicratebyweight();

                    calculateamount();
                }

                if (ctrlName == "Consignors")
                {
                    getcontactno();
                }
                if (ctrlName == "ConsoleDirect")
                {
                    ConsignmentBookingViewModel vm = (ConsignmentBookingViewModel)this.BindingContext;
                    // Switching between console and direct clears the carrier name, so a carrier
                    // picked under the other mode is not kept.
                    vm.carriername = "";
                    this.BindingContext = vm;
                }
            }
            catch (Exception ex)
            {

                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Caps the contact number at 10 characters through CheckMaxLength.
        /// </summary>
        private void ContactNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                int MaxLength = 10;
                var mEntry = (RadEntry)sender;

                if (mEntry != null)
                {
                    CheckMaxLength(mEntry, MaxLength, e, ContactNo_TextChanged);
                }
            }
            catch (Exception ex)
            {

                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }

        /// <summary>
        /// When the text grows past MaxLength, it is reset to the value before the change. The
        /// handler is unsubscribed around that reset so the reset does not call it again, then
        /// resubscribed. Example: with MaxLength 10, typing an 11th character puts the earlier
        /// 10-character text back. A null Text throws on Length and is only logged.
        /// </summary>
        private void CheckMaxLength(RadEntry Entry, int MaxLength, TextChangedEventArgs e, EventHandler<TextChangedEventArgs> TextChangedEvent)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);


            try
            {
                if (Entry.Text.Length > MaxLength)
                {
                    Entry.TextChanged -= TextChangedEvent;
                    Entry.Text = e.OldTextValue;
                    Entry.TextChanged += TextChangedEvent;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }

        /// <summary>
        /// Caps the piece count at 5 characters.
        /// </summary>
        private void NoOfPieces_TextChanged(object sender, TextChangedEventArgs e)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                int MaxLength = 5;
                var mEntry = (RadEntry)sender;

                if (mEntry != null)
                {
                    CheckMaxLength(mEntry, MaxLength, e, NoOfPieces_TextChanged);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }

        /// <summary>
        /// Caps the actual weight at 10 characters.
        /// </summary>
        private void ActualWt_TextChanged(object sender, TextChangedEventArgs e)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                int MaxLength = 10;
                var mEntry = (RadEntry)sender;

                if (mEntry != null)
                {
                    CheckMaxLength(mEntry, MaxLength, e, ActualWt_TextChanged);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Users whose type equals the delivery-person module name get no layout change. For
        /// others, "No" collapses the volumetric grid row and both charged-weight rows to height 0
        /// and hides their controls. Any other selection restores heights 150, 37 and 37. A missing
        /// user-type key in Application.Current.Properties throws and is logged.
        /// </summary>
        private void VolPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                {

                    var pickerString = (Picker)sender;
                    if (pickerString.SelectedItem != null)
                    {
                        if (pickerString.SelectedItem.ToString() == "No")
                        {
                            RowVolGrid.Height = new GridLength(0, GridUnitType.Absolute);
                            Rowchrgweight.Height = new GridLength(0, GridUnitType.Absolute);
                            Rowchrgweight1.Height = new GridLength(0, GridUnitType.Absolute);
                            grdData.IsVisible = false;
                            stkchrgweight.IsVisible = false;
                            AddVol.IsVisible = false;
                            RemoveVol.IsVisible = false;
                        }
                        else
                        {
                            RowVolGrid.Height = new GridLength(150, GridUnitType.Absolute);
                            Rowchrgweight.Height = new GridLength(37, GridUnitType.Absolute);
                            Rowchrgweight1.Height = new GridLength(37, GridUnitType.Absolute);
                            grdData.IsVisible = true;
                            AddVol.IsVisible = true;
                            RemoveVol.IsVisible = true;
                            stkchrgweight.IsVisible = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same rule for the five extra charges (open delivery, transport, handling, return,
        /// detention), each with two rows. "No" sets all ten rows to 0 and hides the five label
        /// stacks; any other choice sets them to 37 and shows the stacks. Nothing changes for
        /// delivery-person users or when nothing is selected.
        /// </summary>
        private void OtherChargesPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var pickerString = (Picker)sender;

                if ((pickerString.SelectedItem != null) && (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson))
                {
                    if (pickerString.SelectedItem.ToString() == "No")
                    {
                        RowOpenDeliveryCharges.Height = new GridLength(0, GridUnitType.Absolute);
                        RowOpenDeliveryCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                        RowTransportCharges.Height = new GridLength(0, GridUnitType.Absolute);
                        RowTransportCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                        RowHandlingCharges.Height = new GridLength(0, GridUnitType.Absolute);
                        RowHandlingCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                        RowReturnCharges.Height = new GridLength(0, GridUnitType.Absolute);
                        RowReturnCharges1.Height = new GridLength(0, GridUnitType.Absolute);
                        RowDetentionCharges.Height = new GridLength(0, GridUnitType.Absolute);
                        RowDetentionCharges1.Height = new GridLength(0, GridUnitType.Absolute);

                        stklblDetentionCharges.IsVisible = false;
                        stklblHandlingCharges.IsVisible = false;
                        stklblOpenDeliveryCharges.IsVisible = false;
                        stklblReturnCharges.IsVisible = false;
                        stklblTransportCharges.IsVisible = false;
                    }
                    else
                    {
                        RowOpenDeliveryCharges.Height = new GridLength(37, GridUnitType.Absolute);
                        RowOpenDeliveryCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                        RowTransportCharges.Height = new GridLength(37, GridUnitType.Absolute);
                        RowTransportCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                        RowHandlingCharges.Height = new GridLength(37, GridUnitType.Absolute);
                        RowHandlingCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                        RowReturnCharges.Height = new GridLength(37, GridUnitType.Absolute);
                        RowReturnCharges1.Height = new GridLength(37, GridUnitType.Absolute);
                        RowDetentionCharges.Height = new GridLength(37, GridUnitType.Absolute);
                        RowDetentionCharges1.Height = new GridLength(37, GridUnitType.Absolute);

                        stklblDetentionCharges.IsVisible = true;
                        stklblHandlingCharges.IsVisible = true;
                        stklblOpenDeliveryCharges.IsVisible = true;
                        stklblReturnCharges.IsVisible = true;
                        stklblTransportCharges.IsVisible = true;

                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same label highlight as Picker_Focused, for Editor controls matched by ClassId.
        /// </summary>
        private void Editor_Focused(object sender, FocusEventArgs e)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                string pName = String.Empty;
                string pID = String.Empty;
                 string pText = String.Empty;
                Editor pk = sender as Editor;
                pText= pk.Text;

                var label1 = (Label)CommonGrid.FindByName("lbl" + pk.ClassId);
                label1.TextColor = Constants.FocusColor;

            }
            catch (Exception ex)
            {

                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Restores the label colour for the editor; its entry log passes the method name where the
        /// other handlers pass userid.
        /// </summary>
        private void Editor_Unfocused(object sender, FocusEventArgs e)
        {

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), "Editor_Unfocused");

            try
            {
                string pName = String.Empty;
                string pID = String.Empty;
                string pText = String.Empty;
                Editor pk = sender as Editor;
                pText = pk.Text;

                var label1 = (Label)CommonGrid.FindByName("lbl" + pk.ClassId);
                label1.TextColor = Constants.UnFocusColor;

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Appends a blank VolumetricGridSelection row to the grid's collection, creating the
        /// collection when the grid has none yet, and assigns it back as ItemsSource. An
        /// ItemsSource of any other collection type fails the cast and is logged.
        /// </summary>
        private void AddVol_Clicked(object sender, EventArgs e)
        {

            try
            {
                ObservableCollection<VolumetricGridSelection> _SelectedVolumetric = (ObservableCollection<VolumetricGridSelection>)grdData.ItemsSource;
                if (_SelectedVolumetric == null)
                {
                    _SelectedVolumetric = new ObservableCollection<VolumetricGridSelection>();
                }

                if (_SelectedVolumetric != null)
                {
                    VolumetricGridSelection newGridRow = new VolumetricGridSelection();
                    _SelectedVolumetric.Add(newGridRow);
                    grdData.ItemsSource = _SelectedVolumetric;
                }
            }
            catch (Exception er)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(er), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Removes the selected row from the grid's collection, or shows an alert when no row is
        /// selected. The charged weight is not recomputed here; that happens only through
        /// UpdateWeight.
        /// </summary>
        private void RemoveVol_Clicked(object sender, EventArgs e)
        {
            try
            {
                var rowdata = grdData.SelectedItem;
                if (rowdata != null)
                {
                    ObservableCollection<VolumetricGridSelection> gridItemSource = (ObservableCollection<VolumetricGridSelection>)grdData.ItemsSource;

                    if (gridItemSource != null)
                    {
                        var rowToRemove = (VolumetricGridSelection)rowdata;

                        var consign = (ConsignmentBookingViewModel)this.BindingContext;

                        gridItemSource.Remove(rowToRemove);

                        grdData.ItemsSource = gridItemSource;
                    }
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Info", "Please select a row to delete", "OK");
                }

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
        private void DataGridTextColumn_BindingContextChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The update button runs the piece-count check and then the weight update.
        /// </summary>
        private void UpdateVol_Clicked(object sender, EventArgs e)
        {
            ValidateandUpdateWeight();
        }
        /// <summary>
        /// UpdateWeight runs only when the piece counts agree; otherwise the user sees the
        /// piece-count error and Chrgweight keeps its old value.
        /// </summary>
        public void ValidateandUpdateWeight()
        {
            try
            {
                if (ValidateNoofPieces())
                {
                    UpdateWeight();
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_NoofPiecesValidation, Constants.Msg_Options_Ok);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Returns true without checking when is_volumetric is anything but "Yes". For volumetric
        /// bookings, the grid must have a collection and its rows' NoofPieces must add up to the
        /// NoOfPieces field. Example: rows of 2 and 3 pass with 5 in the field and fail with 6. An
        /// empty collection sums to 0, so it passes only when the field is 0.
        /// </summary>
        public Boolean ValidateNoofPieces()
        {
            try
            {
                int totalpieces = 0;
                if (
                    ((ConsignmentBookingViewModel)this.BindingContext).is_volumetric == "Yes"
                   )
                {

                    ObservableCollection<VolumetricGridSelection> _SelectedVolumetric = (ObservableCollection<VolumetricGridSelection>)grdData.ItemsSource;
                    if (_SelectedVolumetric != null)
                    {
                        foreach (var item in _SelectedVolumetric)
                        {
                            // Every row needs a whole-number NoofPieces. A parse failure here or
                            // in the field below is logged and fails the check.
                            totalpieces = totalpieces + int.Parse(item.NoofPieces.ToString());
                        }

                        if (int.Parse(NoOfPieces.Text) != totalpieces)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }


                    }
                    else
                    {
                        return false;
                    }

                }

            }

            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
                return false;
            }

            return true;


        }
        /// <summary>
        /// Sums a volumetric weight over all grid rows, then refreshes the rate by weight and the
        /// amounts, in that order. Each row gives L×W×H divided by 6000 for "airways" (compared
        /// case-insensitively) or by 4500 otherwise, times its piece count, rounded to 2 places
        /// with Math.Round's default to-even rule. Example: 50×40×30 with 2 pieces gives 20 by air
        /// and 26.67 otherwise.
        /// </summary>
        public void UpdateWeight()
        {
            try
            {
                ConsignmentBookingViewModel consignmentBookingView = (ConsignmentBookingViewModel)this.BindingContext;
                ObservableCollection<VolumetricGridSelection> _SelectedVolumetric = (ObservableCollection<VolumetricGridSelection>)grdData.ItemsSource;

                if (_SelectedVolumetric != null && consignmentBookingView.is_volumetric == "Yes")
                {
                    // Each row's weight is added to the rows before it, and Chrgweight.Text shows
                    // the sum.
                    decimal charged = 0;
                    foreach (var item in _SelectedVolumetric)
                    {
                        // When the transport mode is an empty string, every row is skipped and
                        // Chrgweight keeps its earlier text; a null mode throws on ToLower and is
                        // logged.
                        if (consignmentBookingView.mode_of_transportdesc != "")
                        {
                            if (consignmentBookingView.mode_of_transportdesc.ToLower() == "airways")
                            {
                                Chrgweight.Text = (charged += Math.Round(Convert.ToDecimal(((item.Length * item.Width * item.Height) / 6000) * (decimal)int.Parse(item.NoofPieces.ToString())), 2)).ToString();

                            }
                            else
                            {
                                Chrgweight.Text = (charged += Math.Round(Convert.ToDecimal(((item.Length * item.Width * item.Height) / 4500) * (decimal)int.Parse(item.NoofPieces.ToString())), 2)).ToString();
                            }
                        }

                    }
                }
                else
                {
                    // Non-volumetric bookings, or a grid with no collection, show a charged weight
                    // of 0.
                    Chrgweight.Text = "0";
                }

                this.BindingContext = consignmentBookingView;
                // The rate and amount refresh runs in both branches, so it also follows the reset
                // to 0.
                getbasicratebyweight();
                calculateamount();
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
