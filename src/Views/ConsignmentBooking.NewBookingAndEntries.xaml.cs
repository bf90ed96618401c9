/*
 * The code-behind for a consignment booking form that fills its view model with defaults, lays out
 * the form by the logged-in user type, and reacts when fields gain or lose focus. The constructor
 * fills the shared view model `vm`, collapses or shows grid rows, then binds the view model and
 * links its history navigation to NavigateToHistory. The focus handlers find the label paired with
 * each entry through its ClassId. Leaving the rate or actual weight entry recalculates the total
 * weight and the tariff-based basic rate through getbasicratebyweight, then calls calculateamount.
 * getcontactno fetches the consignor's contact number from a web service, and each try block sends
 * caught exceptions to the server log instead of rethrowing them.
 */
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using static ValvoLix.Helper.Constants;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentBooking : ContentView
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsignmentBooking"/> class.
        /// </summary>
        public ConsignmentBooking()
        {
            // Entry and exit logs bracket the whole constructor, so the exit entry is written even
            // when setup fails and the catch runs.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // InitializeComponent must run first, because CommonGrid and the named rows used
                // below exist only after the XAML is loaded.
                this.InitializeComponent();
                // The user id is stored in Application.Current.Properties as an object and
                // converted through its string form. A missing key or a non-numeric value throws
                // and jumps to the catch, which skips every later step, including the
                // binding-context assignment.
                vm.consignor_id = Convert.ToInt32(Application.Current.Properties[Constants.App_Prop_UserId].ToString());
                // Defaults for a new booking: the new-booking status, the current local time, an
                // empty volumetric grid, a chargeable weight of "0" and volumetric mode "Yes".
                vm.status = Constants.NewBookingStatus;
                vm.booking_date = DateTime.Now;
                vm.GridSource = new System.Collections.ObjectModel.ObservableCollection<VolumetricGridSelection>();
                vm.chargable_weight = "0";
                vm.is_volumetric = "Yes";
                
                // Delivery users get a reduced form: the origin and booking date controls are
                // hidden, and the listed rows collapse to zero height.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson)
                {
                    ((Label)CommonGrid.FindByName("lblOrigin")).IsVisible = false;
                    ((Picker)CommonGrid.FindByName("Origin")).IsVisible = false;
                    ((Label)CommonGrid.FindByName("lblBookingDt")).IsVisible = false;
                    ((RadEntry)CommonGrid.FindByName("BookingDt")).IsVisible = false;
                    // A zero absolute height removes the row's space from the grid, so the
                    // controls placed in it take no room. The else branch resets each of these
                    // rows to 37.
                    Row2.Height = new GridLength(0, GridUnitType.Absolute);
                    Row3.Height = new GridLength(0, GridUnitType.Absolute);
                    Row8.Height = new GridLength(0, GridUnitType.Absolute);
                    Row9.Height = new GridLength(0, GridUnitType.Absolute);
                    RowVolGrid.Height = new GridLength(0, GridUnitType.Absolute);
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
                    // All other user types get the same rows at a fixed height of 37. A row added
                    // to only one branch keeps its XAML height for the other user types.
                    Row2.Height = new GridLength(37, GridUnitType.Absolute);
                    Row3.Height = new GridLength(37, GridUnitType.Absolute);
                    Row8.Height = new GridLength(37, GridUnitType.Absolute);
                    Row9.Height = new GridLength(37, GridUnitType.Absolute);
                    RowVolGrid.Height = new GridLength(37, GridUnitType.Absolute);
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
                // Consignor rows are shown only for pickup, connecting, delivery and customer
                // users. The user type property is read and converted to a string again for each
                // comparison.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_DeliverPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                {
                    RowConsignor.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPicker.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPh.Height = new GridLength(37, GridUnitType.Absolute);
                    RowConsignorPh1.Height = new GridLength(37, GridUnitType.Absolute);
                }
                else
                {
                    // For any other user type, the consignor name, picker and phone rows take no
                    // space.
                    RowConsignor.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPicker.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPh.Height = new GridLength(0, GridUnitType.Absolute);
                    RowConsignorPh1.Height = new GridLength(0, GridUnitType.Absolute);
                }
                // The view model is bound only after its defaults and the layout are set. The
                // history handler is attached only if setup reaches this point without an
                // exception.
                this.BindingContext = vm;
                // The lambda calls NavigateToHistory without awaiting it. That method contains no
                // await, so its body runs to completion before the lambda returns.
                vm.NavigateToHistory += () =>
                {
                    NavigateToHistory();
                };
            }
            catch (Exception ex)
            {
                // The exception is logged on the server with this method's name and is not
                // rethrown, so a failed setup leaves a partly configured view.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Navigates to history.
        /// </summary>
        public async Task NavigateToHistory()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The top page of the navigation stack is cast directly to LandingPage. An empty
                // stack gives null and skips navigation. Any other page type throws an
                // InvalidCastException, which the catch logs.
                LandingPage lndgPage = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                if (lndgPage != null)
                {
                    // The landing page's history command runs with a null parameter.
                    lndgPage.NavigateHistoryCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Focused event of the Textbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>

        private void Textbox_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // `as` gives null for a sender that is not a RadEntry, and reading ClassId then
                // throws into the catch. For example, an entry with ClassId "Rate" colors the
                // label named "lblRate"; if no label has that name, the cast result is null and
                // the catch logs the error.
                var radEntry = sender as Telerik.XamarinForms.Input.RadEntry;

                ((Label)CommonGrid.FindByName("lbl" + radEntry.ClassId)).TextColor = Constants.FocusColor;
                
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Unfocused event of the Textbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>

        private void Textbox_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var radEntry = sender as Telerik.XamarinForms.Input.RadEntry;
                var name = (Element)radEntry;
                // ClassId selects both the label to recolor and which recalculation runs. The
                // match is exact and case-sensitive: only "Rate" and "Actualweight" trigger work.
                var typ = name.ClassId.ToString();
                ((Label)CommonGrid.FindByName("lbl" + radEntry.ClassId)).TextColor = Constants.UnFocusColor;
                if (typ == "Rate")
                {
                    // This local vm hides the field of the same name and is taken from
                    // BindingContext. If the binding context is not a ConsignmentBookingViewModel,
                    // vm is null and the next line throws into the catch.
                    var vm = BindingContext as ConsignmentBookingViewModel;
                    // BasicratefromDB, which getbasicratebyweight sets, is the lower limit for the
                    // warning. If it is null, the lifted comparison below is false and no alert is
                    // shown.
                    decimal? basictargate = vm.BasicratefromDB;
                    if (!string.IsNullOrEmpty(Rate.Text))
                    {
                        // Non-numeric rate text throws a FormatException here, which leaves
                        // basic_rate unchanged and skips calculateamount.
                        vm.basic_rate = Convert.ToDecimal(Rate.Text);
                        // Example: with a stored rate of 12 and an entered rate of 10, the warning
                        // shows with 12 appended, and basic_rate still keeps the entered 10.
                        if (basictargate > Convert.ToDecimal(Rate.Text))
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert(Constants.Msg_ActualRate_Warning + basictargate, Constants.Msg_Heading_Alert, Constants.Msg_Options_Ok);
                        }
                        BindingContext = vm;
                    }
                    // calculateamount also runs when the rate box is empty, with whatever value
                    // basic_rate already holds.
                    calculateamount();
                }
                if (typ == "Actualweight")
                {
                    // An empty weight box counts as 0. Both weights are parsed from the entry
                    // text, not from the view model.
                    decimal? actualWeight = !string.IsNullOrEmpty(ActualWt.Text) ? Convert.ToDecimal(ActualWt.Text) : 0;
                    decimal? chargeableWeight = !string.IsNullOrEmpty(Chrgweight.Text) ? Convert.ToDecimal(Chrgweight.Text) : 0;
                    if (actualWeight > 0 || chargeableWeight > 0)
                    {
                        // Total weight takes the larger of actual and chargeable weight: actual
                        // 12.5 and chargeable 10 gives 12.5. On a tie the chargeable value is
                        // written, and when both are 0, TotalWt keeps its previous text.
                        if (actualWeight > chargeableWeight)
                        {
                            TotalWt.Text = actualWeight.ToString();
                        }
                        else
                        {
                            TotalWt.Text = chargeableWeight.ToString();
                        }
                    }
                    // getbasicratebyweight runs before calculateamount, so basic_rate already
                    // holds the band rate when amounts are calculated. It reads vm.total_weight,
                    // not TotalWt.Text.
                    getbasicratebyweight();
                    calculateamount();
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Gets the basic rate by weight
        /// </summary>

        public void getbasicratebyweight()
        {
            // The fallback rate of 1 applies when there is no tariff data or when the chosen
            // tariff value is zero or negative.
            int defaultRate = 1;

            try
            {
                var vm = BindingContext as ConsignmentBookingViewModel;
                 // Only bookings whose consoleordirect is exactly "D" get a tariff rate. For any
                 // other value, no view model field changes.
                 if (vm.consoleordirect == "D") {

                    // basic_rate is reset to 1 first. A zero or empty total weight therefore
                    // leaves 1 in the view model, while Rate.Text keeps its previous text.
                    vm.basic_rate = defaultRate;
                    double totalWeight = 0;
                    if (vm.total_weight != null && vm.total_weight != "")
                        totalWeight = Convert.ToDouble(vm.total_weight);

                    if (totalWeight > 0)
                    {
                        decimal? basic = defaultRate;
                        // Only the first tariff entry is read. Bands are chosen by upper bound: up
                        // to 45 uses n, up to 100 uses C_45, up to 250 uses C_100, up to 500 uses
                        // C_250, and above 500 uses C_500. For example, 120 takes C_100 and
                        // exactly 45 takes n.
                        if (vm.DirectTarrifData != null && vm.DirectTarrifData.Count > 0)
                        {
                            if (totalWeight <= 45)
                            {
                                basic = vm.DirectTarrifData[0].n;
                            }
                            else if (totalWeight <= 100)
                            {
                                basic = vm.DirectTarrifData[0].C_45;
                            }
                            else if (totalWeight <= 250)
                            {
                                basic = vm.DirectTarrifData[0].C_100;
                            }
                            else if (totalWeight <= 500)
                            {
                                basic = vm.DirectTarrifData[0].C_250;
                            }
                            else if (totalWeight > 500)
                            {
                                basic = vm.DirectTarrifData[0].C_500;
                            }
                        }

                        // A zero or negative tariff value falls back to 1. A null value fails this
                        // comparison and stays null, so Rate.Text becomes an empty string.
                        basic = basic <= 0 ? defaultRate : basic;
                        Rate.Text = basic.ToString();
                        // Storing the rate in BasicratefromDB makes it the lower limit that
                        // Textbox_Unfocused compares a hand-entered rate against.
                        vm.BasicratefromDB = basic;
                        vm.basic_rate = basic;
                    }

                }
                // The same view model object is assigned back to BindingContext, whichever branch
                // ran.
                BindingContext = vm;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Gets the mobile number
        /// </summary>
        public void getcontactno()
        {
            // The view model is read and the contact number cleared before the try block. If the
            // binding context is another type, the exception here is not covered by the logging
            // catch and propagates to the caller.
            var vm = BindingContext as ConsignmentBookingViewModel;
            vm.consignor_contact_no = "";
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Without a consignor id, no request is made and the contact number stays empty.
                if(vm.consignor_id != null)
                {
                    // A new ServiceHelper is created for each call, and the using block disposes
                    // it once the response has been handled.
                    using (ServiceHelper ObjServiceHelpr = new ServiceHelper())
                    {
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                        string Url = "";
                        // Example: consignor id 42 appends "consignorid=42" to the service address
                        // constant.
                        Url = Constants.Srv_GetConsignorContactNo + "consignorid=" + vm.consignor_id;
                        // The call returns the response body as a string, so this method waits on
                        // the calling thread until the service replies.
                        String response = ObjServiceHelpr.GetWebServiceJsonResponse(Url);
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);
                        if (!string.IsNullOrWhiteSpace(response))
                        {
                            // The body is parsed as a JSON string value. A JSON null makes data
                            // null and the ToString call throw, and malformed JSON also throws.
                            // The catch logs both cases, and the contact number stays empty.
                            var data = JsonConvert.DeserializeObject<string>(response);
                            vm.consignor_contact_no = data.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            // The exit entry is logged whether or not the request succeeded.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
    #endregion
}
