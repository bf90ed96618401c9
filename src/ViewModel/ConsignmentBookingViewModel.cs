/*
 * Backs a consignment booking form: it loads picker lists from a web service, holds each form
 * field as a property that announces its changes, and saves, cancels or marks a booking picked up.
 * The constructor first fetches all lookup lists synchronously, because the description setters
 * turn a picked Text into its id by searching those lists. It then loads an existing record when
 * the static SelectedConsign_Id names one. The weight setters are chained so that total_weight
 * follows the larger of actual and chargeable weight, and route or type changes empty the carrier
 * number list. Saving validates the form and serializes a fresh instance as the header, then posts
 * the parcel rows stamped with the returned consignment number; the action methods catch and log
 * their exceptions.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand: each setter raises PropertyChanged with its own
    /// name as a string literal, so renaming a property means changing that literal too, or
    /// bindings stop refreshing. The class is also the JSON shape of the header record, both when
    /// saving, where a fresh instance is serialized, and when loading, where the response is
    /// deserialized into a new instance.
    /// </summary>
    public class ConsignmentBookingViewModel : INotifyPropertyChanged
    {
        #region "Variables"

        /// <summary>
        /// Read at each use, so it is the signed-in user's id. The user id property must exist.
        /// The save and status methods read the property directly.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Used for the error-log call in every catch block; the service calls themselves each
        /// create a fresh ServiceHelper in a using block and dispose of it when they finish.
        /// </summary>
        ServiceHelper objSerHpr = new ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// Evaluated in the static initializer, whose declaring type is this class, so it yields
        /// the class name that tags every log entry.
        /// </summary>
        private static string LogClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name.ToString();

        public decimal? BasicratefromDB = 1;

        /// <summary>
        /// Invoked through Device.BeginInvokeOnMainThread after a successful save, cancel or
        /// pickup. It is called without a null check, so the owner must assign it before any of
        /// those actions can succeed.
        /// </summary>
        public Action NavigateToHistory;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Order matters here: the lookup lists must be filled before GetConsignmentRecordDetails
        /// runs, because its description assignments turn a Text into an id by searching those
        /// lists. Every fetch is a synchronous web call on the calling thread, so construction
        /// blocks until each one returns. Any new instance repeats all the fetches, including the
        /// instance built during save and the one the JSON deserializer builds during load.
        /// </summary>
        public ConsignmentBookingViewModel()
        {
            // Subscribing an empty handler keeps PropertyChanged non-null, so every setter can
            // invoke it directly with no null check, even before a view has bound to it.
            PropertyChanged += (e, n) => { };

            // Yes/No display texts for the pickers; the item source pairs each text with the
            // one-letter code.
            YesNoList = CreateYesNoList();
            YesNoItemSource = CreateYesNoItemsrc();

            //---------ModeOfTransport------------------
            GetDropdownItems(Constants.Srv_GetPickerValues + Constants.ModeofTransport_Module, "ModeOfTransport");
            GetDropdownItems(Constants.Srv_GetPickerValues + Constants.ModeofPayment_Module, "ModeOfPayment");
            GetDropdownItems(Constants.Srv_GetPickerValues + Constants.ModeofPackaging_Module, "ModeOfPackage");

            // Origin and destination are each fetched twice: once from the name endpoint, whose
            // items feed the pickers and supply the id, and once from the code endpoint, whose
            // items are matched on the same Text to supply originCode and destinationCode.
            GetDropdownItems(Constants.Srv_GetLocationPickerValues + Constants.OriginDestination_Module + "&meaning="	+ Constants.Origin_Meaning, "Origin");
            GetDropdownItems(Constants.Srv_GetLocationPickerValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Destination_Meaning, "Destination");
            GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Origin_Meaning, "OriginCode");
            GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Destination_Meaning, "DestinationCode");
            GetDropdownItems(Constants.Srv_GetConsoleDirectValues + Constants.AWB_Module, "ConsoleDirect");
            GetDropdownItems(Constants.Srv_GetCarrierNameValues, "CarrierName");
            // One consignor list feeds both the consignor and consignee pickers.
            GetDropdownItems(Constants.Srv_GetConsignorsLst, "Consignors");

            // Each async method is wrapped in an async lambda. The methods catch and log their own
            // exceptions, so none of them escapes to the command.
            SaveCommand = new Command(async () => await SaveConsignment());
            CancelCommand = new Command(async () => await CancelConsignment());
            PickedupCommand = new Command(async () => await PickedUpConsignement());
            ResetCommand = new Command(Reset);

            // A new form starts editable. SetIsEditable also sets IsVolEditable from the signed-in
            // user type, and loading a record below turns IsEditable off again.
            SetIsEditable(true);
            issaveorreload = false;

            // SelectedConsign_Id is static, so it is set before this view model is built. -1 marks
            // a record that has already been loaded, and it keeps later instances from loading
            // that record again.
            if (SelectedConsign_Id != null && SelectedConsign_Id != -1)
            {
                GetConsignmentRecordDetails();
            }
        }

        #endregion

        #region "Common methods"

        private List<string> CreateYesNoList()
        {
            return new List<string> { "Yes", "No" };
        }
        /// <summary>
        /// Pairs each Yes/No text with its one-letter code. SaveConsignment and
        /// GetConsignmentRecordDetails do the same Yes/Y and No/N mapping inline for is_volumetric
        /// and isother_charges.
        /// </summary>
        private List<SelectListItem> CreateYesNoItemsrc()
        {
            return new List<SelectListItem>
            {
              new SelectListItem { Text = "Yes", Value="Y" },
              new SelectListItem { Text = "No", Value ="N"}
            };
        }

        #endregion
        #region "Properties"

        /// <summary>
        /// Static, so it carries the chosen record id from whatever sets it into the next
        /// instance's constructor. GetConsignmentRecordDetails sets it to -1 as soon as the service
        /// returns a non-blank response.
        /// </summary>
        public static long? SelectedConsign_Id { get; set; }

        private long consignmentid;
        /// <summary>
        /// Set from a loaded record. After a header save, SaveConsignment writes the returned code
        /// to the field directly and raises no change. GetSelectedRecordChildDetails reads that
        /// field. If the parcel rows fail to save, the id stays, so the next save sends it with the
        /// header.
        /// </summary>
        public long consignment_id
        {
            get { return consignmentid; }
            set { consignmentid = value; PropertyChanged(this, new PropertyChangedEventArgs("consignment_id")); }
        }

        private string consignmentno { get; set; }

        public string consignment_number
        {
            get { return consignmentno; }
            set { consignmentno = value; PropertyChanged(this, new PropertyChangedEventArgs("consignment_number")); }
        }

        private long? consignorid;
        /// <summary>
        /// Null on a new form until a consignor is chosen. consignordesc sets it from the list, or
        /// writes -1 to the field when the typed name is not listed.
        /// </summary>
        public long? consignor_id
        {
            get { return consignorid; }
            set { consignorid = value; PropertyChanged(this, new PropertyChangedEventArgs("consignor_id")); }
        }

        private string _consignorphno { get; set; }
        public string consignor_contact_no
        {
            get
            {
                return _consignorphno;
            }
            set
            {
                _consignorphno = value;
                PropertyChanged(this, new PropertyChangedEventArgs("consignor_contact_no"));
            }
        }

        /// <summary>
        /// Null is ignored, but the change is still announced. Reset clears the field itself. The
        /// same rule holds for gst_amount and total_amount.
        /// </summary>
        private decimal? _basic_rate { get; set; }
        public decimal? basic_rate
        {
            get { return _basic_rate; }
            set
            {
                if (value != null)
                {
                    _basic_rate = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("basic_rate"));
            }
        }

        private decimal? _basic_amount { get; set; }
        /// <summary>
        /// Unlike basic_rate, null is stored here, so assigning null clears it.
        /// GetConsignmentRecordDetails computes it from rate times total weight rather than reading
        /// a stored amount.
        /// </summary>
        public decimal? basic_amount
        {
            get { return _basic_amount; }
            set
            { 
                _basic_amount = value;
                PropertyChanged(this, new PropertyChangedEventArgs("basic_amount"));
            }
        }

        private decimal? _gstamt { get; set; }
        public decimal? gst_amount
        {
            get { return _gstamt; }
            set
            {
                if (value != null)
                {
                    _gstamt = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("gst_amount"));
            }
        }

        private decimal? _totalamt { get; set; }
        public decimal? total_amount
        {
            get { return _totalamt; }
            set
            {
                if (value != null)
                {
                    _totalamt = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("total_amount"));
            }
        }

        private DateTime? bookingdate;
        /// <summary>
        /// Reset sets this to DateTime.Now, and a null date blocks saving at the mandatory check.
        /// When saved, it is serialized with MicrosoftDateFormat.
        /// </summary>
        public DateTime? booking_date
        {
            get { return bookingdate; }
            set { bookingdate = value; PropertyChanged(this, new PropertyChangedEventArgs("booking_date")); }
        }

        private DateTime? actualdeliverydt;
        public DateTime? actual_delivery_date
        {
            get { return actualdeliverydt; }
            set { actualdeliverydt = value; PropertyChanged(this, new PropertyChangedEventArgs("actual_delivery_date")); }
        }

        private string consigneenm { get; set; }

        /// <summary>
        /// Null is ignored but still announced, so Reset clears it with "". The save and load paths
        /// write this value to the private field directly.
        /// </summary>
        public string consignee_name
        {
            get { return consigneenm; }
            set
            {
                if (value != null)
                {
                    consigneenm = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("consignee_name"));
            }
        }

        private string _isvolumetric { get; set; }


        /// <summary>
        /// Holds the display text "Yes" or "No", while the service stores "Y" or "N". Null is
        /// ignored and nothing is raised. ValidateNoofPieces checks the parcel rows only when this
        /// is exactly "Yes", and Reset sets it to "Yes".
        /// </summary>
        public string is_volumetric
        {
            get
            {
                return _isvolumetric;
            }
            set
            {
                if (value != null)
                {
                    _isvolumetric = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("is_volumetric"));
                }
            }
        }

        private string _value_of_carriage { get; set; }

        /// <summary>
        /// Same null rule as is_volumetric: null leaves the value unchanged and raises nothing. The
        /// value passes through unchanged on save and on load.
        /// </summary>
        public string value_of_carriage
        {
            get
            {
                return _value_of_carriage;
            }
            set
            {
                if (value != null)
                {
                    _value_of_carriage = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("value_of_carriage"));
                }
            }
        }

        private string _isother_charges { get; set; }

        /// <summary>
        /// Display text "Yes" or "No". On save, exactly "Yes" becomes "Y" and anything else, null
        /// included, becomes "N". On load, "Y" maps back to "Yes" and anything else to "No".
        /// </summary>
        public string isother_charges
        {
            get
            {
                return _isother_charges;
            }
            set
            {
                if (value != null)
                {
                    _isother_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("isother_charges"));
                }
            }
        }

        private decimal? _open_delivery_charges { get; set; }

        /// <summary>
        /// The charge properties from here down to detention_charges share one rule: null keeps the
        /// previous amount and raises nothing. They are copied to the save payload and from a
        /// loaded record as they are, and the mandatory check does not require them.
        /// </summary>
        public decimal? open_delivery_charges
        {
            get { return _open_delivery_charges; }
            set
            {
                if (value != null)
                {
                    _open_delivery_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("open_delivery_charges"));
                }
            }
        }

        private decimal? _transport_charges { get; set; }

        public decimal? transport_charges
        {
            get { return _transport_charges; }
            set
            {
                if (value != null)
                {
                    _transport_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("transport_charges"));
                }
            }
        }

        private decimal? _handling_charges { get; set; }

        public decimal? handling_charges
        {
            get { return _handling_charges; }
            set
            {
                if (value != null)
                {
                    _handling_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("handling_charges"));
                }
            }
        }

        private decimal? _return_charges { get; set; }

        public decimal? return_charges
        {
            get { return _return_charges; }
            set
            {
                if (value != null)
                {
                    _return_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("return_charges"));
                }
            }
        }

        private decimal? _detention_charges { get; set; }

        public decimal? detention_charges
        {
            get { return _detention_charges; }
            set
            {
                if (value != null)
                {
                    _detention_charges = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("detention_charges"));
                }
            }
        }

        private string consigneeph { get; set; }

        public string consignee_contact_no
        {
            get { return consigneeph; }
            set { consigneeph = value; PropertyChanged(this, new PropertyChangedEventArgs("consignee_contact_no")); }
        }

        /// <summary>
        /// Static, so it holds the address last set on any instance, including the temporary
        /// instances built during save and load.
        /// </summary>
        public static string c_consigneeadd;
        private string consigneeadd { get; set; }

        public string consignee_address
        {
            get { return consigneeadd; }
            set { consigneeadd = value; c_consigneeadd = value;PropertyChanged(this, new PropertyChangedEventArgs("consignee_address")); }
        }

        private string _deliverypersondesc { get; set; }

        /// <summary>
        /// Filled only when a record is loaded, like actual_delivery_date. Neither one is copied
        /// into the save payload.
        /// </summary>
        public string deliverypersondesc
        {
            get { return _deliverypersondesc; }
            set { _deliverypersondesc = value; PropertyChanged(this, new PropertyChangedEventArgs("deliverypersondesc")); }
        }

        private string noofpieces { get; set; }

        /// <summary>
        /// Clearing chargable_weight also blanks total_weight through its setter, so a new piece
        /// count means the weights must be entered again. The same count again, as a bound entry
        /// sends back a loaded one, keeps them.
        /// </summary>
        public string no_of_pieces
        {
            get { return noofpieces; }
            set {
                if (value != noofpieces) chargable_weight = "";
                if (value != null)
                {
                    noofpieces = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("no_of_pieces"));
                }
            }
        }

        private string actualweight { get; set; }

        /// <summary>
        /// Blanks total_weight even when the value is null, and does not work it out again. Only
        /// the chargable_weight setter rebuilds total_weight; during a load, the later
        /// chargable_weight and total_weight assignments restore it.
        /// </summary>
        public string actual_weight
        {
            get { return actualweight; }
            set {
                total_weight = "";
                if (value != null)
                {
                    actualweight = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("actual_weight"));
                }
             }
        }

        private string _no_of_piecesorpackages { get; set; }

        /// <summary>
        /// Same null rule as is_volumetric. It is separate from no_of_pieces: only no_of_pieces is
        /// compared with the parcel rows and required for saving.
        /// </summary>
        public string no_of_piecesorpackages
        {
            get { return _no_of_piecesorpackages; }
            set
            {
                if (value != null)
                {
                    _no_of_piecesorpackages = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("no_of_piecesorpackages"));
                }
            }
        }

        //---------ModeOfTransport------------------
        private int? modeoftransport;
        /// <summary>
        /// The id sent to the service; mode_of_transportdesc sets it by looking up the picked text.
        /// A null id blocks saving.
        /// </summary>
        public int? mode_of_transport
        {
            get { return modeoftransport; }
            set { modeoftransport = value; PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transport")); }
        }
        private string modeoftransportdesc { get; set; }

        /// <summary>
        /// A non-blank value must match a Text in ModeOfTransportItemSource; otherwise
        /// FirstOrDefault yields null and reading Value throws. A null value leaves the description
        /// unchanged but still blanks chargable_weight; the same description again, as a bound
        /// picker sends back a loaded one, keeps it.
        /// </summary>
        public string mode_of_transportdesc
        {
            get { return modeoftransportdesc; }
            set
            {
                if (value != modeoftransportdesc) chargable_weight = "";
                if (value != null)
                {
                    modeoftransportdesc = value;
                    if (value != null && value.Trim() != "")
                    { mode_of_transport = Convert.ToInt32(ModeOfTransportItemSource.Where(x => x.Text == value).FirstOrDefault().Value); }
                    PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transportdesc"));
                }

            }
        }

        //---------ModeOfPayment--------------------
        private int? modeofpayment;
        public int? mode_of_payment
        {
            get { return modeofpayment; }
            set { modeofpayment = value; PropertyChanged(this, new PropertyChangedEventArgs("mode_of_payment")); }
        }
        private string modeofpaymentdesc { get; set; }

        /// <summary>
        /// Null keeps the old text. A non-blank value must match a Text in ModeOfPaymentItemSource,
        /// or FirstOrDefault yields null and reading Value throws; a match sets mode_of_payment.
        /// SaveConsignment lowercases this text and compares it with "cash".
        /// </summary>
        public string mode_of_paymentdesc
        {
            get { return modeofpaymentdesc; }
            set
            {
                if (value != null)
                {
                    modeofpaymentdesc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    mode_of_payment = Convert.ToInt32(ModeOfPaymentItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    PropertyChanged(this, new PropertyChangedEventArgs("mode_of_paymentdesc"));
                }

            }
        }

        private string carrierno { get; set; }

        /// <summary>
        /// Null is ignored but still announced, and Reset clears it with "". A non-empty value is
        /// required for saving.
        /// </summary>
        public string carriernumber
        {
            get { return carrierno; }
            set
            {
                if (value != null)
                {
                    carrierno = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("carriernumber"));
            }
        }
        private string _remarks { get; set; }
        /// <summary>
        /// Free text; null is stored as it is, and the field is not required.
        /// </summary>
        public string remarks
        {
            get
            {
                return _remarks;
            }
            set
            {
                _remarks = value;
                PropertyChanged(this, new PropertyChangedEventArgs("remarks"));
            }
        }

        private string natureofgoods { get; set; }

        public string nature_of_goodsordescription
        {
            get { return natureofgoods; }
            set { natureofgoods = value; PropertyChanged(this, new PropertyChangedEventArgs("nature_of_goodsordescription")); }
        }

        //---------ModeOfPackaging--------------------
        private int? natureofpackages;
        /// <summary>
        /// Id of the packing method, set by methods_of_packingdesc from ModeOfPackageItemSource. A
        /// null id blocks saving.
        /// </summary>
        public int? methods_of_packing
        {
            get { return natureofpackages; }
            set { natureofpackages = value; PropertyChanged(this, new PropertyChangedEventArgs("methods_of_packing")); }
        }
        private string natureofpackagesdesc { get; set; }

        /// <summary>
        /// Null keeps the old text. A non-blank value is looked up in ModeOfPackageItemSource and
        /// must be present there, or reading Value throws. The change is announced in every case.
        /// </summary>
        public string methods_of_packingdesc
        {
            get { return natureofpackagesdesc; }
            set
            {
                if (value != null)
                {
                    natureofpackagesdesc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    methods_of_packing = Convert.ToInt32(ModeOfPackageItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                }

                PropertyChanged(this, new PropertyChangedEventArgs("methods_of_packingdesc"));
            }
        }

        //------Origin-----------
        private int? origincd;

        /// <summary>
        /// Origin id set from OriginItemSource by origindesc. Null is stored here, and a null
        /// origin blocks saving.
        /// </summary>
        public int? origin
        {
            get { return origincd; }
            set { origincd = value; PropertyChanged(this, new PropertyChangedEventArgs("origin")); }
        }

        private string create_by { get; set; }

        /// <summary>
        /// Both createby and updateby are filled with the signed-in user id on save. Cancel and
        /// pickup assign updateby before building their request, and Reset sets both to null.
        /// </summary>
        public string createby
        {
            get { return create_by; }
            set { create_by = value; PropertyChanged(this, new PropertyChangedEventArgs("createby")); }
        }

        private string update_by { get; set; }

        public string updateby
        {
            get { return update_by; }
            set { update_by = value; PropertyChanged(this, new PropertyChangedEventArgs("updateby")); }
        }

        private string origin_desc { get; set; }

        /// <summary>
        /// Null keeps the old text. A non-blank value must match a Text in both OriginItemSource
        /// and OriginCodeList, or reading Value throws. A match sets the origin id and code and
        /// empties CarrierNoList, whose numbers were fetched for the previous route.
        /// </summary>
        public string origindesc
        {
            get { return origin_desc; }
            set
            {
                if (value != null)
                {
                    origin_desc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    carriername = null;
                    carriernumber = null;
                    CarrierNoList = new ObservableCollection<string>();
                    origin = Convert.ToInt32(OriginItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    originCode = OriginCodeList.Where(x => x.Text == value).FirstOrDefault().Value;

                    // The carrier number query needs the carrier name and both route ids, in the
                    // form carriernm=X&origin=3&destination=7; when any of the three is missing,
                    // nothing is fetched.
                    if (!string.IsNullOrEmpty(carriername) && origincd != null && destinationcd != null)
                    {
                        GetDropdownItems(Constants.Srv_GetCarrierNoList + "carriernm=" + carriername + "&origin=" + origincd + "&destination=" + destinationcd, "CarrierNo");
                    }
                }
                
                PropertyChanged(this, new PropertyChangedEventArgs("origindesc"));
            }
        }

        private string _originCode { get; set; }

        /// <summary>
        /// Code matched from OriginCodeList on the same Text as the origin id. The mandatory check
        /// does not require it.
        /// </summary>
        public string originCode
        {
            get { return _originCode; }
            set
            {
                _originCode = value; PropertyChanged(this, new PropertyChangedEventArgs("originCode"));
            }
        }

        //------Destination-----------
        private int? destinationcd;

        /// <summary>
        /// Same null rule as basic_rate: null keeps the previous id, but the change is still
        /// announced.
        /// </summary>
        public int? destination
        {
            get { return destinationcd; }
            set
            {
                if (value != null)
                {
                    destinationcd = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("destination"));
            }
        }

        private string destination_desc { get; set; }

        /// <summary>
        /// Mirrors origindesc for the destination. A non-blank value must match both
        /// DestinationItemSource and DestinationCodeList; it sets the id and code and empties
        /// CarrierNoList.
        /// </summary>
        public string destinationdesc
        {
            get { return destination_desc; }
            set
            {
                if (value != null)
                {
                    destination_desc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    destination = Convert.ToInt32(DestinationItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    destinationCode = DestinationCodeList.Where(x => x.Text == value).FirstOrDefault().Value;
                    carriername = null;
                    carriernumber = null;
                    CarrierNoList = new ObservableCollection<string>();
                    if (!string.IsNullOrEmpty(carriername) && origincd != null && destinationcd != null)
                    {
                        GetDropdownItems(Constants.Srv_GetCarrierNoList + "carriernm=" + carriername + "&origin=" + origincd + "&destination=" + destinationcd, "CarrierNo");
                    }
                }
                PropertyChanged(this, new PropertyChangedEventArgs("destinationdesc"));
            }
        }

        private string _destinationCode { get; set; }

        public string destinationCode
        {
            get { return _destinationCode; }
            set
            {
                _destinationCode = value; PropertyChanged(this, new PropertyChangedEventArgs("destinationCode"));
            }
        }

        //------Consignor -----------
        private string consig_desc { get; set; }

        /// <summary>
        /// Null keeps the old text. A listed name sets consignor_id from ConsignorItemSource, and
        /// an unlisted non-blank name writes -1 straight to the field. Because -1 is not null, the
        /// pickup-person check in SaveConsignment accepts it; the mandatory check only needs this
        /// text to be non-empty.
        /// </summary>
        public string consignordesc
        {
            get { return consig_desc; }
            set
            {
                if (value != null)
                {
                    consig_desc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    if (ConsignorItemSource.Any(x => x.Text == value))
                    {
                        consignor_id = Convert.ToInt32(ConsignorItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    }
                    else { consignorid = -1; }
                }
                PropertyChanged(this, new PropertyChangedEventArgs("consignordesc"));
            }
        }

        private string status_desc { get; set; }

        /// <summary>
        /// Status text of a loaded record; Reset sets the new-booking text. Null keeps the old
        /// text. It is not copied into the save payload.
        /// </summary>
        public string status
        {
            get { return status_desc; }
            set
            {
                if (value != null)
                {
                    status_desc = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("status"));
            }
        }

        private string msg;

        /// <summary>
        /// Body of the result alert after a save, cancel or pickup. Save fills it from the service,
        /// while cancel and pickup leave it as it is and set only MsgType.
        /// </summary>
        public string Msg
        {
            get { return msg; }
            set { msg = value; PropertyChanged(this, new PropertyChangedEventArgs("Msg")); }
        }

        private string msgtype;

        /// <summary>
        /// Used as the alert title. Save sets "Error" or "Success", and cancel and pickup set a
        /// message constant.
        /// </summary>
        public string MsgType
        {
            get { return msgtype; }
            set { msgtype = value; PropertyChanged(this, new PropertyChangedEventArgs("MsgType")); }
        }


        public static bool isconseditable;
        private bool iseditable;

        /// <summary>
        /// Also writes the static isconseditable, so code that has no reference to this instance
        /// can read the editable state last set on any instance.
        /// </summary>
        public bool IsEditable
        {
            get { return iseditable; }
            set
            {
                iseditable = value;
                isconseditable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsEditable"));
            }

        }

        private bool isvoleditable;

        /// <summary>
        /// Set by SetIsEditable from the user type, and set to true by Reset. It does not depend on
        /// IsEditable.
        /// </summary>
        public bool IsVolEditable
        {
            get { return isvoleditable; }
            set { isvoleditable = value; PropertyChanged(this, new PropertyChangedEventArgs("IsVolEditable")); }
        }

        #region Gridsource
        private ObservableCollection<VolumetricGridSelection> _GridSource;

        /// <summary>
        /// Parcel rows of a volumetric booking. ValidateNoofPieces sums their piece counts,
        /// SaveConsignment stamps each row with the returned consignment number before posting
        /// them, and a load replaces the whole collection.
        /// </summary>
        public ObservableCollection<VolumetricGridSelection> GridSource
        {
            get { return _GridSource; }
            set
            {
                _GridSource = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GridSource"));
            }
        }

        #endregion
        private string _chargeableweight { get; set; }

        /// <summary>
        /// Blanks total_weight and stores the value. It then sets total_weight to the larger
        /// weight, comparing both as decimals with empty or null taken as 0. Actual "12.5" and
        /// chargeable "10" give total "12.5"; actual "8" and chargeable "10" give "10"; equal
        /// weights take the chargeable text. When neither weight is above 0, total_weight stays "".
        /// Text that is not a number makes Convert.ToDecimal throw.
        /// </summary>
        public string chargable_weight
        {
            get { return _chargeableweight; }
            set {
                total_weight = "";
                _chargeableweight = value;
                decimal? actualwgt = new decimal? ((actualweight != null && actualweight != "") ? Convert.ToDecimal(actualweight) : 0);
                decimal? chrgwgt = new decimal? ((chargable_weight != null && chargable_weight != "") ? Convert.ToDecimal(chargable_weight) : 0);
                if (chrgwgt > 0 || actualwgt > 0)
                {
                    if (actualwgt > chrgwgt)
                    {
                        total_weight = actualweight;
                    }
                    else
                    {
                        total_weight = chargable_weight;
                    }
                }
                PropertyChanged(this, new PropertyChangedEventArgs("chargable_weight")); 
            }
        }

        private string _totalweight { get; set; }

        /// <summary>
        /// Plain storage. The chargable_weight setter computes it, both weight setters blank it
        /// first, and a load writes the stored value directly.
        /// </summary>
        public string total_weight
        {
            get { return _totalweight; }
            set { _totalweight = value; PropertyChanged(this, new PropertyChangedEventArgs("total_weight")); }
        }
        private string _carriernm { get; set; }

        /// <summary>
        /// Null is ignored and nothing is raised. A non-null value is stored; when it is non-empty
        /// and both route ids are known, the carrier numbers for that carrier and route are fetched
        /// synchronously into CarrierNoList.
        /// </summary>
        public string carriername
        {
            get { return _carriernm; }
            set
            {
                if (value != null)
                {
                    _carriernm = value;

                    if (!string.IsNullOrEmpty(carriername) && origincd!=null && destinationcd !=null)
                    {
                        GetDropdownItems(Constants.Srv_GetCarrierNoList + "carriernm=" + carriername + "&origin=" + origincd+ "&destination=" + destinationcd, "CarrierNo");
                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("carriername"));
                }
            }
        }


        private string c_typedesc { get; set; }

        /// <summary>
        /// Null is ignored. Any other value resets consoleordirect to "" and, if it is non-blank,
        /// sets it to the Value of the matching ConsoleDirectListItemSource entry; an unmatched
        /// text throws when Value is read. The setter then empties CarrierNoList.
        /// </summary>
        public string typedesc
        {
            get { return c_typedesc; }
            set
            {
                if (value != null)
                {
                    c_typedesc = value;
                    consoleordirect = "";
                    if (value != null && value.Trim() != "")
                    {

                        consoleordirect = ConsoleDirectListItemSource.Where(x => x.Text == value).FirstOrDefault().Value;
                    }
                    carriername = null;
                    carriernumber = null;
                    CarrierNoList = new ObservableCollection<string>();
                    PropertyChanged(this, new PropertyChangedEventArgs("typedesc"));
                }

            }
        }

        private string c_typecd { get; set; }

        /// <summary>
        /// One-letter code; a load maps "C" to the Console text and "D" to Direct. A non-empty
        /// value is required for saving.
        /// </summary>
        public string consoleordirect
        {
            get { return c_typecd; }
            set
            {
                c_typecd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("consoleordirect"));
            }
        }
        private ObservableCollection<string> _CarrierNoList;




        /// <summary>
        /// The only list whose replacement is announced, because it is rebuilt after construction
        /// whenever a route or type changes or a carrier name is set. The other lists are filled
        /// during the constructor's fetches.
        /// </summary>
        public ObservableCollection<string> CarrierNoList
        {
            get { return _CarrierNoList; }
            set
            {
                _CarrierNoList = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CarrierNoList"));
            }
        }

        private bool c_issaveorreload { get; set; }

        /// <summary>
        /// True while a save or a record load is running. SaveConsignment sets it only after every
        /// check passes, so its early returns leave it unchanged. A load sets it once the record
        /// has been parsed and clears it after the service call.
        /// </summary>
        public bool issaveorreload
        {
            get { return c_issaveorreload; }
            set
            {
                c_issaveorreload = value;
                PropertyChanged(this, new PropertyChangedEventArgs("issaveorreload"));
            }
        }


        /// <summary>
        /// Each text list pairs with an item source holding the same items in the same order: the
        /// text list feeds a picker, and the item source maps the picked Text back to its Value.
        /// </summary>
        public List<string> YesNoList { get; set; }
        public List<SelectListItem> YesNoItemSource { get; set; }

        public List<string> ModeOfTransportList { get; set; }
        public List<SelectListItem> ModeOfTransportItemSource { get; set; }

        public List<string> ModeOfPaymentList { get; set; }
        public List<SelectListItem> ModeOfPaymentItemSource { get; set; }

        public List<string> ModeOfPackageList { get; set; }
        public List<SelectListItem> ModeOfPackageItemSource { get; set; }
        public List<SelectListItem> OriginCodeList { get; set; }
        public List<SelectListItem> DestinationCodeList { get; set; }
        public List<string> OriginList { get; set; }
        public List<SelectListItem> OriginItemSource { get; set; }
        public List<string> DestinationList { get; set; }
        public List<SelectListItem> DestinationItemSource { get; set; }

        public List<SelectListItem> ConsignorItemSource { get; set; }
        public List<string> ConsignorList { get; set; }

        public List<string> ConsigneeList { get; set; }


        public List<string> ConsoleDirectList { get; set; }
        public List<SelectListItem> ConsoleDirectListItemSource { get; set; }

        public List<string> CarrierNameList { get; set; }

        public List<SelectListItem> CarrierNameItemSource { get; set; }

        public ICommand SaveCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }

        public ICommand PickedupCommand { get; protected set; }

        public ICommand ResetCommand { get; protected set; }
        public ICommand NewCommand { get; protected set; }
        public ICommand UpdateWgtCommand { get; protected set; }

        public List<DirectTariffDetailsGridSelection> DirectTarrifData { get; set; }
        #endregion

        #region "Methods"
        /// <summary>
        /// Fetches one lookup list synchronously and stores it in the target named by ObjectNm. An
        /// empty or whitespace response leaves the target as it was, and an unknown name stores
        /// nothing. Exceptions, including a failed parse, are logged and not rethrown, so after a
        /// failed fetch the target keeps its earlier value, which is null on first construction.
        /// </summary>
        public void GetDropdownItems(string UrlContent, string ObjectNm)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (var objServiceHelper = new ServiceHelper())
                {               
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                    string jsonResponse = objServiceHelper.GetWebServiceJsonResponse(UrlContent);
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);
                    if (!string.IsNullOrWhiteSpace(jsonResponse))
                    {
                        List<SelectListItem> items = JsonConvert.DeserializeObject<List<SelectListItem>>(jsonResponse);
                        List<String> itemTexts = new List<string>();
                        ObservableCollection<string> oListNos = new ObservableCollection<string>();
                        // The texts are collected for every list, even for targets that keep only
                        // the items.
                        foreach (SelectListItem data in items)
                        {
                            itemTexts.Add(data.Text);
                        }
                        switch (ObjectNm)
                        {
                            // Carrier numbers are kept as plain text only; nothing maps them back
                            // to an id, so carriernumber holds the number text itself.
                            case "CarrierNo":
                                foreach (SelectListItem data in items)
                                {
                                    oListNos.Add(data.Text);
                                }
                                CarrierNoList = oListNos;

                                break;
                            case "OriginCode":
                                OriginCodeList = items;
                                break;
                            case "DestinationCode":
                                DestinationCodeList = items;
                                break;
                            //---------ModeOfTransport------------------
                            case "ModeOfTransport":
                                ModeOfTransportList = itemTexts;
                                ModeOfTransportItemSource = items;
                                break;
                            case "ModeOfPayment":
                                ModeOfPaymentList = itemTexts;
                                ModeOfPaymentItemSource = items;
                                break;
                            case "ModeOfPackage":
                                ModeOfPackageList = itemTexts;
                                ModeOfPackageItemSource = items;
                                break;
                            case "Origin":
                                OriginList = itemTexts;
                                OriginItemSource = items;
                                break;
                            case "Destination":
                                DestinationList = itemTexts;
                                DestinationItemSource = items;
                                break;
                            // The consignee list is the same list instance as the consignor list.
                            case "Consignors":
                                ConsignorList = itemTexts;
                                ConsigneeList = itemTexts;
                                ConsignorItemSource = items;
                                break;
                            case "ConsoleDirect":
                                ConsoleDirectList = itemTexts;
                                ConsoleDirectListItemSource = items;
                                break;
                            case "CarrierName":
                                CarrierNameList = itemTexts;
                                CarrierNameItemSource = items;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }


        //Cancel Function
        public async Task CancelConsignment()
        {
            // Asks for confirmation, then posts the cancelled status for consignment_id, with the
            // signed-in user as updateby, on a worker thread behind a loading dialog. Only
            // response code 1 counts as success: it navigates to history on the main thread, shows
            // an alert titled with the cancel message, and resets the form. An empty response or
            // any other code ends once the dialog closes, with no alert.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // If the user declines the confirmation, nothing is sent, but the entry and exit
                // log lines are still written.
                if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig()
                {
                    Title = Constants.Msg_Heading_Alert,
                    CancelText = Constants.Msg_Options_Cancel,
                    OkText = Constants.Msg_Options_Yes,
                    Message = Constants.Msg_CancelBooking
                }))
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                    {
                        MsgType = "";
                        // Starts at -1, so an empty response counts as a failure.
                        int Status = -1;
                        await Task.Run(() =>
                        {
                            using (var objServiceHelper = new ServiceHelper())
                            {
                                updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString(); ;
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                
                                // The request is a GET carrying the id, the user and the status
                                // code in the query string.
                                string jsonResponse = objServiceHelper.GetWebServiceJsonResponse(Constants.Srv_UpdateConsignmentStatus + "consignid=" + consignment_id + "&updateby="+updateby+"&Status="+ Constants.StatusCd_BookingCancelled);
                                if (!string.IsNullOrWhiteSpace(jsonResponse))
                                {
                                    ResponseResult responseResult = JsonConvert.DeserializeObject<ResponseResult>(jsonResponse);
                                    MsgType = responseResult.code == 1 ? Constants.Msg_BookingCanceled : Constants.Msg_Common_Error;
                                    Status = responseResult.code;
                                }

                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                            }
                            if (Status == 1)
                            {
                                // Navigation is passed to the main thread because this lambda runs
                                // on a worker thread.
                                Device.BeginInvokeOnMainThread(async () => { NavigateToHistory.Invoke(); });
                            }
                        });

                        if (Status == 1)
                        {
                            await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                            // Reset clears the form once the alert has been dismissed.
                            Reset();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        //Pickedup Function
        public async Task PickedUpConsignement()
        {
            // Same flow as CancelConsignment, with the picked-up status and the status-updated
            // message: confirm, update on a worker thread, and on code 1 navigate, show the alert
            // and reset.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig()
                {
                    Title = Constants.Msg_Heading_Alert,
                    CancelText = Constants.Msg_Options_Cancel,
                    OkText = Constants.Msg_Options_Yes,
                    Message = Constants.Msg_PickupBooking
                }))
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                    {
                        MsgType = "";
                        int Status = -1;
                        await Task.Run(() =>
                        {
                            using (var objServiceHelper = new ServiceHelper())
                            {
                                updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString(); ;
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                string jsonResponse = objServiceHelper.GetWebServiceJsonResponse(Constants.Srv_UpdateConsignmentStatus + "consignid=" + consignment_id + "&updatedby="+ updateby + "&Status=" + Constants.StatusCd_BookingPickedup);
                                if (!string.IsNullOrWhiteSpace(jsonResponse))
                                {
                                    ResponseResult responseResult = JsonConvert.DeserializeObject<ResponseResult>(jsonResponse);
                                    MsgType = responseResult.code == 1 ? Constants.Msg_StatusUpdated : Constants.Msg_Common_Error;
                                    Status = responseResult.code;
                                }
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                            }
                            if (Status == 1)
                            {
                                Device.BeginInvokeOnMainThread(async () => { NavigateToHistory.Invoke(); });
                            }
                        });

                        if (Status == 1)
                        {
                            await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                            Reset();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Checks run in this order: piece count, phone number, consignor for pickup persons,
        /// mandatory fields, then amounts for non-cash payment. After that come the header save and
        /// the parcel rows save. Any exception is logged and reported as the common error, and the
        /// loading dialog closes when its using block ends.
        /// </summary>
        public async Task SaveConsignment()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                //---------no of pieces of child validation-----------
                if (ValidateNoofPieces())
                {
                    // The loading dialog also wraps the remaining checks, so each check's alert
                    // appears while the dialog is still open; returning out of the using block
                    // closes it.
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                    {
                        // Match is not anchored, so the length test makes the pattern cover the
                        // whole input: exactly ten digits starting with 6 to 9. "9876543210"
                        // passes, while "5876543210" and "98765432101" fail. The optional prefix
                        // cannot fit inside ten characters together with the ten digits.
                        // An empty or null consignee_contact_no fails here, ahead of the mandatory-field
                        // check.
                        Boolean IsMobileValid = Regex.Match(consignee_contact_no ?? "", "(0/91)?[6-9][0-9]{9}").Success;
                        if (IsMobileValid && (consignee_contact_no.ToString()).Length == 10) { }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_ValidMobileNo, Constants.Msg_Options_Ok);
                            return;
                        }
                        // A pickup person must have a consignor id. Only null fails here; the -1
                        // set for an unlisted name passes.
                        if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_PickupPerson && consignorid == null)
                        {
                            await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_AllMandatory, Constants.Msg_Options_Ok);
                            return;
                        }

                        // Every field listed here must be present. The amounts are checked
                        // separately below, because a cash payment may leave them empty.
                        if (booking_date == null || string.IsNullOrEmpty(consignee_name) || string.IsNullOrEmpty(consignee_contact_no) || string.IsNullOrEmpty(consignordesc) || string.IsNullOrEmpty(origindesc) || string.IsNullOrEmpty(destinationdesc) || string.IsNullOrEmpty(consoleordirect) || string.IsNullOrEmpty(carriernumber)
                          || string.IsNullOrEmpty(carriername) || string.IsNullOrEmpty(consignee_address) || string.IsNullOrEmpty(no_of_pieces) || mode_of_transport == null || string.IsNullOrEmpty(actual_weight) || string.IsNullOrEmpty(total_weight) || modeofpayment == null || methods_of_packing == null || origin == null || destination == null || string.IsNullOrEmpty(nature_of_goodsordescription) || string.IsNullOrEmpty(is_volumetric))
                        { await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_AllMandatory, Constants.Msg_Options_Ok); return; }
                        // The comparison ignores case, so "Cash" and "CASH" both skip the amount
                        // check.
                        if (mode_of_paymentdesc.ToString().ToLower() != "cash")
                        {
                            if (total_amount == null || gst_amount == null || basic_amount == null) { await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_AllMandatory, Constants.Msg_Options_Ok); return; }
                        }
                        // Set on the worker thread only when both saves report success, and read
                        // after the await to decide whether to reset.
                        bool IsSuccess = false;
                        issaveorreload = true;
                        await Task.Run(() =>
                        {
                            using (var objServiceHelper = new ServiceHelper())
                            {
                                JsonSerializerSettings Settings = new JsonSerializerSettings();
                                Settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
                                // A fresh instance serves as the payload. Its constructor runs
                                // every lookup fetch again on this worker thread, and its
                                // description setters look up the copied texts in its own lists,
                                // so a text missing from a newly fetched list throws here.
                                ConsignmentBookingViewModel objConsignment = new ConsignmentBookingViewModel();
                                // A blank actual, chargeable or total weight becomes null in the
                                // payload.
                                objConsignment.actual_weight = actual_weight.Trim() == "" ? null : actual_weight;
                                objConsignment.total_amount = total_amount;
                                objConsignment.gst_amount = gst_amount;
                                objConsignment.basic_amount = basic_amount;
                                objConsignment.basic_rate = basic_rate;
                                objConsignment.consignment_number = consignmentno;
                                objConsignment.consignment_id = consignment_id;
                                objConsignment.booking_date = booking_date;
                                objConsignment.origin = origin;
                                objConsignment.consignor_id = consignor_id;
                                objConsignment.origindesc = origindesc;
                                objConsignment.destination = destination;
                                objConsignment.destinationdesc = destinationdesc;
                                // The consignee name, transport text, consignee phone and carrier
                                // number are written to private fields directly, which skips their
                                // setters' side effects; mode_of_transportdesc's setter, for one,
                                // would look up its text and blank chargable_weight.
                                objConsignment.consigneenm = consignee_name;
                                objConsignment.mode_of_transport = mode_of_transport;
                                objConsignment.modeoftransportdesc = modeoftransportdesc;
                                objConsignment.consigneeph = consigneeph;
                                objConsignment.consignee_address = consignee_address;
                                // no_of_pieces is set on a new instance, so its setter blanks
                                // chargable_weight. The chargable_weight and total_weight
                                // assignments below set the final values, and they come in that
                                // order because chargable_weight works total_weight out again.
                                objConsignment.no_of_pieces = no_of_pieces;
                                objConsignment.nature_of_goodsordescription = nature_of_goodsordescription;
                                objConsignment.remarks = remarks;
                                objConsignment.mode_of_payment = mode_of_payment;
                                objConsignment.mode_of_paymentdesc = mode_of_paymentdesc;
                                objConsignment.methods_of_packing = methods_of_packing;
                                objConsignment.methods_of_packingdesc = methods_of_packingdesc;
                                objConsignment.carriernumber = carriernumber;
                                objConsignment.carriername = carriername;
                                objConsignment.consoleordirect = consoleordirect;
                                objConsignment.carrierno = carrierno;
                                objConsignment.value_of_carriage = value_of_carriage;
                                if (isother_charges == "Yes")
                                {
                                    objConsignment.isother_charges = "Y";
                                }
                                else
                                {
                                    objConsignment.isother_charges = "N";
                                }
                                objConsignment.transport_charges = transport_charges;
                                objConsignment.handling_charges = handling_charges;
                                objConsignment.detention_charges = detention_charges;
                                objConsignment.no_of_piecesorpackages = no_of_piecesorpackages;
                                objConsignment.open_delivery_charges = open_delivery_charges;
                                objConsignment.return_charges = return_charges;
                                if (is_volumetric == "Yes")
                                {
                                    objConsignment.is_volumetric = "Y";
                                }
                                else
                                {
                                    objConsignment.is_volumetric = "N";
                                }
                                objConsignment.chargable_weight = chargable_weight.Trim()==""?null: chargable_weight;
                                objConsignment.total_weight = total_weight.Trim() == "" ? null : total_weight;
                                objConsignment.createby = Application.Current.Properties[Constants.App_Prop_UserId].ToString();
                                objConsignment.updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString();
                                // MicrosoftDateFormat writes booking_date in the
                                // /Date(milliseconds)/ form.
                                string jsonString = JsonConvert.SerializeObject(objConsignment, Settings);

                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                var jsonResponse = objServiceHelper.SaveData(Constants.Srv_SaveConsg, jsonString);
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                                // Defaults used when the header save returns -1, so the alert then
                                // shows Error with the common error text.
                                Msg = Constants.Msg_Common_Error;
                                MsgType = "Error";
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                                if (jsonResponse.code != -1)
                                {
                                    Msg = jsonResponse.msg;
                                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                    // Any code other than -1 is the saved consignment's id, and
                                    // responsetxt is its number. The id goes into the field with
                                    // no change raised.
                                    consignmentid = Convert.ToInt32(jsonResponse.code);
                                    //---------to avoid volumetric deletion during update----------
                                    if (GridSource != null)
                                    {
                                        if (GridSource.Count > 0)
                                        {
                                            foreach (VolumetricGridSelection data in GridSource)
                                            {
                                                // Each row carries the header's number, which ties
                                                // it to this consignment in the child save.
                                                data.consignment_no = jsonResponse.responsetxt;
                                            }
                                        }
                                    }
                                    // A null GridSource is serialized as JSON null and is still
                                    // posted.
                                    var childJsonString = JsonConvert.SerializeObject(GridSource, Settings);
                                    var childResponse = objServiceHelper.SaveData(Constants.Srv_SaveConsignmentChild, childJsonString);
                                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                                    // A Success title needs only a code other than -1, but the
                                    // number prefix, navigation and Reset need exactly 1. For
                                    // example, number C-101 with message Saved gives the body
                                    // "C-101 Saved".
                                    MsgType = childResponse.code != -1 ? "Success" : "Error";

                                    if (childResponse.code == 1)
                                    {
                                        Msg = jsonResponse.responsetxt + " " + Msg;
                                        IsSuccess = true;
                                        Device.BeginInvokeOnMainThread(async () => { NavigateToHistory.Invoke(); });
                                    }
                                }
                            }
                        });

                        // The alert is awaited only after the worker has finished, so Msg and
                        // MsgType hold their final values.
                        await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                        if (IsSuccess)
                        {
                            Reset();
                        }
                    }
                }
                else
                {
                    // Reached when the volumetric row counts do not add up to no_of_pieces, or
                    // when GridSource is null; nothing is saved.
                    await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_NoofPiecesValidation, Constants.Msg_Options_Ok);
                }
                issaveorreload = false;
            }
            catch (Exception ex)
            {
                // Also reached when int.Parse in ValidateNoofPieces or a lookup in the payload's
                // setters throws. The flag is cleared here so the form does not stay in the saving
                // state.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
                issaveorreload = false;
                await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_Common_Error, Constants.Msg_Options_Ok);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Returns the form to a new booking. Text fields whose setters ignore null are cleared with
        /// "", and basic_rate, gst_amount and total_amount through their fields. Description setters
        /// given "" skip their list lookups, so this does not depend on the lists.
        /// </summary>
        public void Reset()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                CarrierNoList = new ObservableCollection<string>();
                IsVolEditable = true;
                IsEditable = true;
                consignment_id = 0;
                consignment_number = null;
                consignor_id = 0;
                booking_date = DateTime.Now;
                status = Constants.NewBookingStatus;
                consignee_name = "";
                consignee_contact_no = null;
                consignee_address = null;
                // no_of_pieces and actual_weight are cleared before the weights are reset, since
                // both of their setters blank the dependent weights.
                no_of_pieces = "";
                actual_weight = "";
                mode_of_transport = null;
                mode_of_transportdesc = "";
                mode_of_payment = null;
                mode_of_paymentdesc = "";
                carriernumber = "";
                consoleordirect = null;
                issaveorreload = false;
                carriername = "";
                typedesc = "";
                nature_of_goodsordescription = null;
                remarks = null;
                methods_of_packing = null;
                methods_of_packingdesc = "";
                origin = null;
                createby = null;
                updateby = null;
                origindesc = "";
                destination = null;
                destinationdesc = "";
                // consignor_id was set to 0 above and the field is nulled here, so a pickup person
                // must choose a consignor again before saving.
                consignorid = null;
                consignordesc = "";
                Msg = null;
                MsgType = null;
                total_weight = "0";
                chargable_weight = "0";
                is_volumetric = "Yes";
                // These setters ignore null, so the fields are cleared directly; the assignments
                // below announce the change.
                _gstamt = _basic_rate = _totalamt = null;
                gst_amount = null;
                basic_rate = null;
                total_amount = null;
                basic_amount = null;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Loads the record named by SelectedConsign_Id, copies it into this instance with editing
        /// turned off, then loads its parcel rows. A whitespace response leaves both the form and
        /// SelectedConsign_Id unchanged.
        /// </summary>
        public void GetConsignmentRecordDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (var objServiceHelper = new ServiceHelper())
                {
                    string jsonResponse = objServiceHelper.GetWebServiceJsonResponse(Constants.Srv_GetConsgRecDetails + SelectedConsign_Id);
                    if (!string.IsNullOrWhiteSpace(jsonResponse))
                    {
                        // Cleared before deserializing, because the deserializer builds a new view
                        // model through its constructor, which would otherwise see the same id and
                        // load this record again.
                        SelectedConsign_Id = -1;
                        ConsignmentBookingViewModel objConsignment = JsonConvert.DeserializeObject<ConsignmentBookingViewModel>(jsonResponse);
                        if (objConsignment != null)
                        {
                            issaveorreload = true;
                            // Called before the copy, so the record opens read-only; IsVolEditable
                            // still follows the user type.
                            SetIsEditable(false);
                            consignment_id = objConsignment.consignment_id;
                            actual_weight = objConsignment.actual_weight;
                            consignment_number = objConsignment.consignmentno;
                            actual_delivery_date = objConsignment.actual_delivery_date;
                            deliverypersondesc = objConsignment.deliverypersondesc;
                            booking_date = objConsignment.booking_date;
                            // origindesc and destinationdesc are set before carriername, so both
                            // route ids exist by the time the carrier name setter fetches the
                            // carrier numbers.
                            origindesc = objConsignment.origindesc;
                            destinationdesc = objConsignment.destinationdesc;
                            // The consignee name, transport text, consignee phone, consignor text
                            // and carrier number are written to fields directly, which skips their
                            // setters' lookups and side effects.
                            consigneenm = objConsignment.consignee_name;
                            modeoftransportdesc = objConsignment.modeoftransportdesc;
                            consigneeph = objConsignment.consigneeph;
                            consignee_address = objConsignment.consignee_address;
                            // If the count differs from the current one, this blanks
                            // chargable_weight; the record's chargeable and total weights are
                            // assigned again further down.
                            no_of_pieces = objConsignment.no_of_pieces;
                            actual_weight = objConsignment.actual_weight;
                            nature_of_goodsordescription = objConsignment.nature_of_goodsordescription;
                            mode_of_paymentdesc = objConsignment.mode_of_paymentdesc;
                            methods_of_packingdesc = objConsignment.methods_of_packingdesc;
                            carrierno = objConsignment.carrierno;
                            consignor_id = objConsignment.consignor_id;
                            consig_desc = objConsignment.consignordesc;
                            carriernumber = objConsignment.carriernumber;
                            carriername = objConsignment.carriername;
                            remarks = objConsignment.remarks;
                            // A code other than C or D leaves typedesc as it was; the code itself
                            // is copied in every case.
                            if (objConsignment.consoleordirect == "C")
                            {
                                typedesc = "Console";
                            }
                            else if (objConsignment.consoleordirect == "D")
                            {
                                typedesc = "Direct";
                            }
                            consoleordirect = objConsignment.consoleordirect;
                            status = objConsignment.status;

                            if (objConsignment.is_volumetric == "Y")
                            {
                                is_volumetric = "Yes";
                            }
                            else
                            {
                                is_volumetric = "No";
                            }

                            if (objConsignment.isother_charges == "Y")
                            {
                                isother_charges = "Yes";
                            }
                            else
                            {
                                isother_charges = "No";
                            }
                            total_amount = objConsignment.total_amount;
                            gst_amount = objConsignment.gst_amount;
                            // Computed as rate times total weight: rate 20 and total weight "12.5"
                            // give 250. A null rate gives null, and a null weight converts to 0.
                            basic_amount = objConsignment.basic_rate *Convert.ToDecimal(objConsignment.total_weight);
                            basic_rate = objConsignment.basic_rate;
                            // The chargable_weight setter works total_weight out again from the
                            // larger weight, and the next line then overwrites it with the stored
                            // total.
                            chargable_weight = objConsignment.chargable_weight;
                            total_weight = objConsignment.total_weight;
                            transport_charges = objConsignment.transport_charges;
                            handling_charges = objConsignment.handling_charges;
                            detention_charges = objConsignment.detention_charges;
                            open_delivery_charges = objConsignment.open_delivery_charges;
                            consignor_contact_no = objConsignment.consignor_contact_no;
                            return_charges = objConsignment.return_charges;
                            no_of_piecesorpackages = objConsignment.no_of_piecesorpackages;
                            value_of_carriage = objConsignment.value_of_carriage;
                            // Runs last, because it reads the consignmentid field that
                            // consignment_id set above.
                            GetSelectedRecordChildDetails();
                            
                        }
                    }
                }
                issaveorreload = false;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Parcel rows are editable only for connecting persons and customers; every other user
        /// type gets read-only rows. The user type property must exist; otherwise the lookup
        /// throws, the error is logged and IsEditable is left unchanged.
        /// </summary>
        private void SetIsEditable(bool iseditable)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ConnectingPerson || Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_Customer)
                {
                    IsVolEditable = true;
                }
                else
                {
                    IsVolEditable = false;
                }
                IsEditable = iseditable;
            }

            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Fetches the parcel rows for consignmentid and replaces GridSource with them. An empty
        /// response or a null result keeps the current rows.
        /// </summary>
        public void GetSelectedRecordChildDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (var objServiceHelper = new ServiceHelper())
                {
                    string jsonResponse = objServiceHelper.GetWebServiceJsonResponse(Constants.Srv_GetConsignmentRecChildDetails + consignmentid);
                    if (!string.IsNullOrWhiteSpace(jsonResponse))
                    {
                        ObservableCollection<VolumetricGridSelection> parcelRows = JsonConvert.DeserializeObject<ObservableCollection<VolumetricGridSelection>>(jsonResponse);
                        if (parcelRows != null)
                        {
                            GridSource = parcelRows;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodInfo.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }
        #endregion

        //---------no of pieces validation----------
        public bool ValidateNoofPieces()
        {
            // For a volumetric booking, the piece counts of all parcel rows must add up to
            // no_of_pieces: rows of 2 and 3 pass with "5" and fail with "6". A null GridSource
            // fails, and an empty one passes only with "0". A non-volumetric booking always
            // passes. int.Parse throws on a blank or non-numeric count, and SaveConsignment
            // catches that.
            int totalpieces = 0;
            if (is_volumetric == "Yes")
            {
                if (GridSource != null)
                {
                    foreach (VolumetricGridSelection data in GridSource)
                    {
                        totalpieces += int.Parse(data.NoofPieces.ToString());
                    }

                    if (int.Parse(no_of_pieces) != totalpieces)
                    {
                        return false;
                    }
                    else { return true; }
                }
                else { return false; }
            }
            else
            {
                return true;
            }
        }
    }
}
