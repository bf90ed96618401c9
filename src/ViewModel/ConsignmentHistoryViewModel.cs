/*
 * Loads, once at construction, the history lists that the stored user type is allowed to see, and
 * exposes them as bindable collections. The constructor reads the user type and id that login
 * stored in the application properties, picks the matching service URLs, and fills each list
 * through GetRecords, which fetches JSON from the service and deserializes it. Every property
 * setter raises PropertyChanged so bound lists refresh when a collection is replaced. Failures
 * while loading are logged to the service instead of thrown, leaving the lists filled up to that
 * point.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;
using ValvoLix.Helper;
using ValvoLix.Helpers;
using Xamarin.Forms;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// View model for the history page. It loads the record lists of the logged-in user's type.
    /// </summary>
    public class ConsignmentHistoryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting with an empty handler lets the setters raise the event without a null check,
        /// even when no view has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (e, t) => { };
        /// <summary>
        /// Read from the application properties on every access; the indexer throws if no user id
        /// has been stored.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Evaluated once in the static initializer, giving the name of the declaring type for
        /// every log line.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// Used only to log constructor errors; GetRecords opens and disposes its own ServiceHelper
        /// for each request.
        /// </summary>
        private ServiceHelper objSerHpr = new ServiceHelper();

        private ObservableCollection<ConsRecordDet> consignmentdata;
        /// <summary>
        /// Setters pass the property name as a literal string, so renaming a property means
        /// updating its string too, or bindings stop refreshing.
        /// </summary>
        public ObservableCollection<ConsRecordDet> ConsignmentData
        {
            get { return consignmentdata; }
            set { consignmentdata = value; PropertyChanged(this, new PropertyChangedEventArgs("ConsignmentData")); }
        }
        private ObservableCollection<PickupDetails> pickupdetails;
        public ObservableCollection<PickupDetails> PickupDetails
        {
            get { return pickupdetails; }
            set { pickupdetails = value; PropertyChanged(this, new PropertyChangedEventArgs("PickupDetails")); }
        }
        private ObservableCollection<ManifestRecordDet> manifestdetails;
        public ObservableCollection<ManifestRecordDet> ManifestDetails
        {
            get { return manifestdetails; }
            set { manifestdetails = value; PropertyChanged(this, new PropertyChangedEventArgs("ManifestDetails")); }
        }
        private ObservableCollection<mobile_awbhistory> awbdetails;
        public ObservableCollection<mobile_awbhistory> AWBDetails
        {
            get { return awbdetails; }
            set { awbdetails = value; PropertyChanged(this, new PropertyChangedEventArgs("AWBDetails")); }
        }
        private ObservableCollection<PickupDetails> deliverydetails;
        public ObservableCollection<PickupDetails> DeliveryDetails
        {
            get { return deliverydetails; }
            set { deliverydetails = value; PropertyChanged(this, new PropertyChangedEventArgs("DeliveryDetails")); }
        }
        private ObservableCollection<mobile_awbhistory> awbreceivingdetails;
        public ObservableCollection<mobile_awbhistory> AWBReceivingDetails
        {
            get { return awbreceivingdetails; }
            set { awbreceivingdetails = value; PropertyChanged(this, new PropertyChangedEventArgs("AWBReceivingDetails")); }
        }

        /// <summary>
        /// The selection properties are only held here for the pages to bind; nothing in this class
        /// reads or sets them.
        /// </summary>
        private ConsRecordDet selecteditem;
        public ConsRecordDet SelectedItem
        {
            get { return selecteditem; }
            set { selecteditem = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem")); }
        }
        private ManifestRecordDet manifestselecteditem;
        public ManifestRecordDet Manifest_SelectedItem
        {
            get { return manifestselecteditem; }
            set { manifestselecteditem = value; PropertyChanged(this, new PropertyChangedEventArgs("Manifest_SelectedItem")); }
        }
        private mobile_awbhistory awbselecteditem;
        public mobile_awbhistory AWB_SelectedItem
        {
            get { return awbselecteditem; }
            set { awbselecteditem = value; PropertyChanged(this, new PropertyChangedEventArgs("AWB_SelectedItem")); }
        }
        private mobile_awbhistory awbreceivingselecteditem;
        public mobile_awbhistory AWBReceving_SelectedItem
        {
            get { return awbreceivingselecteditem; }
            set { awbreceivingselecteditem = value; PropertyChanged(this, new PropertyChangedEventArgs("AWBReceving_SelectedItem")); }
        }

        public ConsignmentHistoryViewModel()
        {
            // This call sits outside the try, so a missing stored user id makes the constructor
            // throw instead of logging.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // A user type matching none of the branches loads nothing, and every list stays
                // null rather than empty.
                string usertype = Application.Current.Properties[Constants.App_Prop_UserType].ToString();
                string appuserid = Application.Current.Properties[Constants.App_Prop_UserId].ToString();
                if (usertype == Constants.ModuleNm_Customer)
                {
                    ConsignmentData = GetRecords<ConsRecordDet>(Constants.Srv_GetConsgLstRec);
                }
                else if (usertype == Constants.ModuleNm_PickupPerson)
                {
                    // Per-user lists append the id to the URL, so an id of 42 queries the pickup
                    // address followed by 42; customer and connecting queries carry no id.
                    PickupDetails = GetRecords<PickupDetails>(Constants.Srv_GetPickupLstRec + appuserid);
                }
                else if (usertype == Constants.ModuleNm_ConnectingPerson)
                {
                    // The three loads run in order; if one throws, the lists before it stay set
                    // and those after it stay null.
                    ConsignmentData = GetRecords<ConsRecordDet>(Constants.Srv_GetConsgLstRec);
                    ManifestDetails = GetRecords<ManifestRecordDet>(Constants.Srv_GetManifestLstRec);
                    AWBDetails = GetRecords<mobile_awbhistory>(Constants.Srv_GetAWBLstRec);
                }
                else if (usertype == Constants.ModuleNm_DeliverPerson)
                {
                    DeliveryDetails = GetRecords<PickupDetails>(Constants.Srv_GetDeliveryLstRec + appuserid);
                }
                else if (usertype == Constants.ModuleNm_ReceivingPerson)
                {
                    AWBReceivingDetails = GetRecords<mobile_awbhistory>(Constants.Srv_GetReceivingLstRec + appuserid);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes in the keyword field, marked with the error type.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            // Also runs after an error caught above.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Reads one record list from the service; an empty reply gives an empty list.
        /// </summary>
        private ObservableCollection<T> GetRecords<T>(string url)
        {
            // Starting with an empty collection means a blank reply or a JSON null still yields an
            // empty list, never null.
            ObservableCollection<T> records = new ObservableCollection<T>();
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
            using (ServiceHelper serviceHelper = new ServiceHelper())
            {
                string jsonResult = serviceHelper.GetWebServiceJsonResponse(url);
                if (!string.IsNullOrWhiteSpace(jsonResult))
                {
                    // Malformed JSON throws here; the exit log below is then skipped and the
                    // exception reaches the constructor's catch.
                    records = JsonConvert.DeserializeObject<ObservableCollection<T>>(jsonResult) ?? records;
                }
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
            return records;
        }
    }

    /// <summary>
    /// One saved consignment in the history lists.
    /// </summary>
    public class ConsRecordDet
    {
        /// <summary>
        /// Json.NET matches these property names to the reply's keys, so renaming one stops that
        /// field from being read.
        /// </summary>
        public long consignment_id { get; set; }
        public string consignment_number { get; set; }
        /// <summary>
        /// Nullable, so a missing or null booking date stays null instead of failing.
        /// </summary>
        public DateTime? booking_date { get; set; }
        public string consignee_name { get; set; }
        public string consignee_address { get; set; }
        public string origindesc { get; set; }
        public string destinationdesc { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// A consignment assigned to a pickup or delivery person.
    /// </summary>
    public class PickupDetails : ConsRecordDet
    {
    }

    /// <summary>
    /// One saved manifest in the history lists.
    /// </summary>
    public class ManifestRecordDet
    {
        public long manifest_id { get; set; }
        public string manifest_number { get; set; }
        public DateTime? pickup_datetime { get; set; }
        public string origindesc { get; set; }
        public string no_of_pieces { get; set; }
        public string status { get; set; }
    }
}
