/*
 * Code-behind for an airway bill entry view that adapts its layout to the signed-in user type,
 * fills in starting values for a new bill, and reacts to fields losing focus. The constructor
 * reads the user type from Application.Current.Properties, collapses or restores a fixed set of
 * grid rows, seeds the AirwaybillViewModel and makes it the BindingContext, which every later
 * handler reads back. Focus handlers recolour the label named "lbl" plus the control's ClassId.
 * Losing focus on certain fields triggers a bill-number check, a carrier tariff lookup or a total
 * recalculation. Each event handler logs entry and exit, and sends exceptions to
 * insertlogfromMobile instead of rethrowing them.
 */
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Airwaybill : ContentView
    {
        /// <summary>
        /// Needs the user-type key in Application.Current.Properties; if the key is absent the
        /// indexer throws, the catch logs it, and BindingContext is never set.
        /// </summary>
        public Airwaybill(AirwaybillViewModel objvm)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                InitializeComponent();
                // A receiving person sees the received-date label and ArrivalDt entry in place of
                // the bill date pair, and the rows below are collapsed.
                if ((Application.Current.Properties)[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                {
                    ((Label)CommonGrid.FindByName("lblReceivedDt")).IsVisible = true;
                    ((Telerik.XamarinForms.Input.RadEntry)CommonGrid.FindByName("ArrivalDt")).IsVisible = true;
                    ((Label)CommonGrid.FindByName("lbldate")).IsVisible = false;
                    ((Telerik.XamarinForms.Input.RadEntry)CommonGrid.FindByName("BillDt")).IsVisible = false;
                    // Height 0 collapses these rows so their controls take no space; the else
                    // branch restores the same thirty rows to 37, so a row added to one list must
                    // be added to the other.
                    this.Row34.Height = 0;
                    this.Row35.Height = 0;
                    this.Row36.Height = 0;
                    this.Row37.Height = 0;
                    this.Row40.Height = 0;
                    this.Row41.Height = 0;
                    this.Row38.Height = 0;
                    this.Row39.Height = 0;
                    this.Row42.Height = 0;
                    this.Row43.Height = 0;
                    this.Row44.Height = 0;
                    this.Row45.Height = 0;
                    this.Row46.Height = 0;
                    this.Row47.Height = 0;
                    Row25.Height = 0;
                    Row26.Height = 0;
                    Row30.Height = 0;
                    Row31.Height = 0;
                    Row32.Height = 0;
                    Row33.Height = 0;
                    Row11.Height = 0;
                    Row12.Height = 0;
                    Row13.Height = 0;
                    Row14.Height = 0;
                    Row21.Height = 0;
                    Row22.Height = 0;
                    Row23.Height = 0;
                    Row24.Height = 0;
                    Row27.Height = 0;
                    Row28.Height = 0;
                }
                else
                {
                    // Non-receiving users get a fixed height of 37 for every toggled row, and the
                    // date controls are swapped back so only lbldate and BillDt show.
                    Row34.Height = 37;
                    Row35.Height = 37;
                    Row36.Height = 37;
                    Row37.Height = 37;
                    Row40.Height = 37;
                    Row41.Height = 37;
                    Row38.Height = 37;
                    Row39.Height = 37;
                    Row42.Height = 37;
                    Row43.Height = 37;
                    Row44.Height = 37;
                    Row45.Height = 37;
                    Row46.Height = 37;
                    Row47.Height = 37;
                    Row25.Height = 37;
                    Row26.Height = 37;
                    Row30.Height = 37;
                    Row31.Height = 37;
                    Row32.Height = 37;
                    Row33.Height = 37;
                    Row11.Height = 37;
                    Row12.Height = 37;
                    Row13.Height = 37;
                    Row14.Height = 37;
                    Row21.Height = 37;
                    Row22.Height = 37;
                    Row23.Height = 37;
                    Row24.Height = 37;
                    Row27.Height = 37;
                    Row28.Height = 37;
                    ((Label)CommonGrid.FindByName("lblReceivedDt")).IsVisible = false;
                    ((Telerik.XamarinForms.Input.RadEntry)CommonGrid.FindByName("ArrivalDt")).IsVisible = false;
                    ((Label)CommonGrid.FindByName("lbldate")).IsVisible = true;
                    ((Telerik.XamarinForms.Input.RadEntry)CommonGrid.FindByName("BillDt")).IsVisible = true;
                }
                // A null, empty or "0" bill number marks a new bill, so the view model is seeded
                // with today's departure date and zero amounts before binding; an existing bill
                // keeps its loaded values.
                if (objvm.airwaybill_no == null || objvm.airwaybill_no == "" || objvm.airwaybill_no == "0")
                {
                    objvm.departure_date = DateTime.Now;
                    // rate is numeric while the other amounts are strings, so they are seeded as
                    // "0" text rather than 0.
                    objvm.rate = 0;
                    objvm.other_charges = "0";
                    objvm.airway_charge = "0";
                    objvm.discount = "0";
                    objvm.total_charge = "0";
                    objvm.no_of_pieces = "0";
                    objvm.actual_weight = "0";
                    objvm.chargeable_weight = "0";
                    // On a new bill only non-receiving users get an editable form; for an existing
                    // bill IsEditable is not touched here.
                    if ((Application.Current.Properties)[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                    {
                        objvm.IsEditable = false;
                    }
                    else
                    {
                        objvm.IsEditable = true;
                    }
                }
                // The context is bound after seeding so the controls first display the defaults
                // rather than empty values.
                BindingContext = objvm;
                // suppressTypeChange is cleared only after the view model is bound.
                suppressTypeChange = false;
                // Each constructor call adds one more subscriber to the passed view model's
                // NavigateToHistory; the lambda discards the Task that NavigateToHistory returns.
                objvm.NavigateToHistory += new Action(() => NavigateToHistory());

            }
            catch(Exception ex)
            {
                // The failure is logged under the constructor's name and not rethrown, so the view
                // is still returned to the caller.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Labels follow the convention "lbl" plus the control's ClassId; a picker with ClassId
        /// "CarrierNo" recolours the label "lblCarrierNo".
        /// </summary>
        private void Picker_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var picker = sender as Xamarin.Forms.Picker;
                ((Label)CommonGrid.FindByName("lbl" + picker.ClassId)).TextColor = Constants.FocusColor;
            }
            catch(Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Restores the label colour and, for the two pickers that decide the tariff, fetches fresh
        /// carrier tariff data.
        /// </summary>
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var picker = sender as Xamarin.Forms.Picker;
                string name = picker.ClassId;
                ((Label)CommonGrid.FindByName("lbl" + picker.ClassId)).TextColor = Constants.UnFocusColor;
                // Agent and carrier choices are the inputs of GetCarrierTariffDetails, so a new
                // tariff is fetched when either picker loses focus.
                if (name == "AgentName" || name == "CarrierNo")
                {
                    GetCarrierTariffDetails();
                }
            }
            catch(Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Moves the selected manifest row out of the grid and adds its number back to pckManifest,
        /// so it can be chosen again; with no selection an info alert is shown instead.
        /// </summary>
        private void RemoveManifest_Clicked(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var selectedData = grdData.SelectedItem;
                if (selectedData != null)
                {
                    // The grid's ItemsSource is expected to be an ObservableCollection of
                    // ManifestGrid; removing from it updates the grid in place.
                    var griddata = (System.Collections.ObjectModel.ObservableCollection<ViewModel.ManifestGrid>)grdData.ItemsSource;
                    if (griddata != null)
                    {
                        var data = (ManifestGrid)selectedData;
                        griddata.Remove(data);
                        grdData.ItemsSource = griddata;

						// The picker list is created when it is null, so the first manifest
						// removed still gets a list to return to.
						var ItemSouceData = (System.Collections.ObjectModel.ObservableCollection<string>)pckManifest.ItemsSource;
                        if (ItemSouceData == null)
                        {
                            ItemSouceData = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
						ItemSouceData.Add(data.manifest_number);
                        pckManifest.ItemsSource = ItemSouceData;
                    }
                    // The selection is cleared even when the grid has no items source, so the next
                    // tap starts from a clean state.
                    grdData.SelectedItem = null;
                }
                else { Application.Current.MainPage.DisplayAlert("Info", "Please select consignment", "OK"); }
            }
            catch(Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Recolours the label of the RadEntry that gained focus, using the same "lbl" plus ClassId
        /// lookup as the pickers.
        /// </summary>
        private void Textbox_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var entry = sender as Telerik.XamarinForms.Input.RadEntry;
                ((Label)CommonGrid.FindByName("lbl" + entry.ClassId)).TextColor = Constants.FocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
            }

        /// <summary>
        /// Navigate to the History List Page
        /// </summary>
        /// <returns>No return Type </returns>
        public async Task NavigateToHistory()
        {
            // Takes the top page of this view's navigation stack, treats it as a LandingPage, and
            // runs its NavigateHistoryCommand with no parameter; with an empty stack nothing
            // happens.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                LandingPage Land = (LandingPage)this.Navigation.NavigationStack.LastOrDefault();
                if (Land != null)
                {
                    Land.NavigateHistoryCommand.Execute(null);

                }
            }
            catch(Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Multi-line Editor fields use the same label convention as entries and pickers.
        /// </summary>
        private void Editor_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var editor = sender as Editor;
                ((Label)CommonGrid.FindByName("lbl" + editor.ClassId)).TextColor = Constants.FocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Returns the editor's label to the unfocused colour; editors trigger no lookups or
        /// recalculation.
        /// </summary>
        private void Editor_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var editor = sender as Editor;
                ((Label)CommonGrid.FindByName("lbl" + editor.ClassId)).TextColor = Constants.UnFocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Restores the label colour, then runs two separate checks on the ClassId: the bill-number
        /// validation and the total recalculation.
        /// </summary>
        private void Textbox_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var entry = sender as Telerik.XamarinForms.Input.RadEntry;
                string name = entry.ClassId;
                ((Label)CommonGrid.FindByName("lbl" + entry.ClassId)).TextColor = Constants.UnFocusColor;

                if (name == "AirwayBillNo")
                {
                    // The check runs only when a bill number was typed; an empty box gets the
                    // Msg_Airwayno alert instead.
                    if (!string.IsNullOrEmpty(AirwayBillNo.Text))
                    {
                        var viewModel = BindingContext as AirwaybillViewModel;

                        using (ServiceHelper objservice = new ServiceHelper())
                        {
                            // The typed number is appended to the Srv_CheckAWBNoIsvaild endpoint
                            // and the call blocks until the reply arrives.
                            string isawbvalid = objservice.GetWebServiceJsonResponse(Constants.Srv_CheckAWBNoIsvaild + AirwayBillNo.Text);

                            if (!string.IsNullOrWhiteSpace(isawbvalid))
                            {
                                viewModel.isairwaybillvalid = isawbvalid;
                            }
                            else
                            {
                                viewModel.isairwaybillvalid = "true";
                            }
                        }

                        // Any response to the bill-number check that contains "false" counts as
                        // taken and raises the alert. A blank or whitespace reply puts
                        // isairwaybillvalid back to "true", as Reset does, so no earlier result is reused.
                        if (viewModel.isairwaybillvalid.Contains("false"))
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert(Constants.Msg_Airway_No + AirwayBillNo.Text, Constants.Msg_Heading_Alert, Constants.Msg_Options_Ok);
                        }
                        // The same view model instance is assigned back to BindingContext.
                        BindingContext = viewModel;
                    }
                    else
                    {
                        // An empty bill number is reported with Msg_Airwayno followed by the empty
                        // text.
                        Acr.UserDialogs.UserDialogs.Instance.Alert(Constants.Msg_Airwayno + AirwayBillNo.Text, Constants.Msg_Heading_Alert, Constants.Msg_Options_Ok);
                    }
                }
                // Changing the weight, chargeable weight, piece count or discount recalculates the total
                // charge.
                if(name== "Weight" || name== "Chargeableweight"||name=="NoOfPieces"||name=="Discount")
                {
                    calculatetotalcharge();
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Picks a tariff endpoint by typedesc, compared trimmed and case-insensitively: "direct"
        /// needs only carrier_number, while "console" also needs a nonzero agent_name sent with
        /// "&amp;carrierno=". Any other type or missing input leaves json empty and changes
        /// nothing.
        /// </summary>
        public void GetCarrierTariffDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper objservice = new ServiceHelper())
                {
                    var viewModel = BindingContext as AirwaybillViewModel;

                    // Starting from an empty string lets the whitespace check below skip the
                    // update when neither endpoint was called.
                    string json = "";
                    if (viewModel.typedesc != null && viewModel.typedesc.ToLower().Trim() == "direct" && viewModel.carrier_number != null && viewModel.carrier_number != "")
                    {
                        json = objservice.GetWebServiceJsonResponse(Constants.Srv_GetCarrierDetailsDirect + viewModel.carrier_number);
                    }
                    else if (viewModel.typedesc != null && viewModel.typedesc.ToLower().Trim() == "console" && viewModel.agent_name != 0 && viewModel.carrier_number != null && viewModel.carrier_number != "")
                    {

                        // For agent 7 and carrier "AB1" the request is
                        // Srv_GetCarrierDetailsConsole followed by "7&carrierno=AB1".
                        json = objservice.GetWebServiceJsonResponse(Constants.Srv_GetCarrierDetailsConsole + viewModel.agent_name + "&carrierno=" + viewModel.carrier_number);
                    }

                    // A blank reply leaves the existing tariff data and charges unchanged.
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        // The direct branch updates tariff data and origin/destination text but
                        // not rate or airway_charge, before recalculating.
                        if (viewModel.typedesc != null && viewModel.typedesc.ToLower().Trim() == "direct")
                        {
                            viewModel.DirectTarrifData = JsonConvert.DeserializeObject<List<DirectTariffDetailsGridSelection>>(json);
                            // Only the first tariff row is used; its origin code is matched
                            // against OriginItemSource values to get the display text.
                            viewModel.origindesc = viewModel.OriginItemSource.Where(x => x.Value == viewModel.DirectTarrifData[0].Origin).FirstOrDefault().Text;
                            viewModel.destinationdesc = viewModel.DestinationItemSource.Where(x => x.Value == viewModel.DirectTarrifData[0].Destination).FirstOrDefault().Text;
                            calculatetotalcharge();
                        }
                        else
                        {
                            viewModel.ConsoleTarrifData = JsonConvert.DeserializeObject<List<ConsoleTariffDetailsGridSelection>>(json);
                            // A null Net_ssp_rate falls back to a rate of 1; a value of 12.5 is
                            // turned into the string "12.5" and converted back, giving a rate of
                            // 12.5.
                            viewModel.rate = viewModel.ConsoleTarrifData[0].Net_ssp_rate.HasValue == true ? Convert.ToDecimal(viewModel.ConsoleTarrifData[0].Net_ssp_rate.ToString()) : 1;
                            viewModel.origindesc = viewModel.OriginItemSource.Where(x => x.Value == viewModel.ConsoleTarrifData[0].Origin).FirstOrDefault().Text;
                            viewModel.destinationdesc = viewModel.DestinationItemSource.Where(x => x.Value == viewModel.ConsoleTarrifData[0].Destination).FirstOrDefault().Text;
                            // AirlineChargesMin becomes the airway charge text, or an empty string
                            // when the tariff gives none.
                            viewModel.airway_charge = viewModel.ConsoleTarrifData[0].AirlineChargesMin.HasValue == true ? viewModel.ConsoleTarrifData[0].AirlineChargesMin.ToString() : "";
                            // Recalculation runs last, once rate, airway charge and locations are
                            // set from the tariff.
                            calculatetotalcharge();
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // A failed lookup or parse is logged under this method's name, and the view model
                // keeps whatever fields were already set before the failure.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
}
