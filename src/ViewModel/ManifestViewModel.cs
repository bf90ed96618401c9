/*
 * Backs a manifest entry form: it loads picker lists for mode of transport, origin and destination
 * from web services, lets the user link consignments into a grid while keeping piece and weight
 * totals, and saves the manifest header and then its consignment rows. Choosing an origin or
 * destination text looks up its numeric code in the matching item source and refetches the
 * consignment picker for that pair, so the item sources must be loaded before those setters run.
 * The static Selected_Id carries a record to edit; when it is set, the constructor loads that
 * manifest and its rows and then sets the id back to -1. Each service call is synchronous inside a
 * ServiceHelper using block, and catch blocks log exceptions through the service rather than
 * rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using ValvoLix.Helper;
using System.Collections.ObjectModel;
using System.Reflection;
using Newtonsoft.Json;
using Acr.UserDialogs;
using ValvoLix.Helpers;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bound views refresh; most setters below store the value
    /// and then raise PropertyChanged with the property's own name.
    /// </summary>
    public class ManifestViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty delegate so setters can invoke it directly, with no null check, even
        /// when no view has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (e, t) => { };
        /// <summary>
        /// Read at each use, so it holds the user id current at that time. The key must exist.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Evaluated once in the static initializer, where the current method's declaring type is
        /// this class, so it holds the class name written into every log entry.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

        /// <summary>
        /// Invoked after a fully successful save, right after Reset; the view must assign it before
        /// a save can complete, because it is called without a null check.
        /// </summary>
        public Action ResetLables;
        /// <summary>
        /// Called on the main thread when the manifest rows save with code 1; like ResetLables, the
        /// view must assign it.
        /// </summary>
        public Action NavigateToHistory;
        /// <summary>
        /// Static, so all instances share it: a value other than null or -1 makes the next
        /// constructed instance load that manifest, and loading sets it back to -1.
        /// </summary>
        public static long? Selected_Id { get; set; }
        private long manifestid;
        /// <summary>
        /// Zero after Reset; SaveManifest overwrites it with the code returned by the header save,
        /// and GetSelectedRecordChildDetails builds its row request from it.
        /// </summary>
        public long manifest_id
        {
            get { return manifestid; }
            set
            {
                manifestid = value;
                PropertyChanged(this, new PropertyChangedEventArgs("manifest_id"));
            }
        }

        private string manifestno = null;
        public string manifest_number
        {
            get { return manifestno; }
            set
            {
                manifestno = value;
                PropertyChanged(this, new PropertyChangedEventArgs("manifest_number"));
            }
        }

        private DateTime? pickupdatetime = null;
        /// <summary>
        /// Reset fills it with the current time, and SaveManifest refuses to save while it is null.
        /// </summary>
        public DateTime? pickup_datetime
        {
            get { return pickupdatetime; }
            set
            {
                pickupdatetime = value;
                PropertyChanged(this, new PropertyChangedEventArgs("pickup_datetime"));
            }
        }

        private string noofpieces;
        /// <summary>
        /// Kept as text for editing; GetConsignmentRecDetails parses it with Convert.ToInt32 to add
        /// each linked consignment's pieces, so it must hold an integer or be empty.
        /// </summary>
        public string no_of_pieces
        {
            get { return noofpieces; }
            set { noofpieces = value; PropertyChanged(this, new PropertyChangedEventArgs("no_of_pieces")); }
        }

        private string chargeableweight;
        /// <summary>
        /// Kept as text; GetConsignmentRecDetails parses it with Convert.ToDecimal to add each
        /// linked consignment's weight.
        /// </summary>
        public string weight
        {
            get { return chargeableweight; }
            set
            {
                chargeableweight = value;
                PropertyChanged(this, new PropertyChangedEventArgs("weight"));
            }
        }

        private string awbno;
        public string airwaybill_no
        {
            get { return awbno; }
            set
            {
                // A null value is ignored and the old number kept, but the change notice is still
                // raised.
                if (value != null) { awbno = value; }
                PropertyChanged(this, new PropertyChangedEventArgs("airwaybill_no"));
            }
        }

        private string consignmentno = null;
        /// <summary>
        /// Holds the consignment picked for linking; because null is ignored, Reset and the linking
        /// code clear it with an empty string.
        /// </summary>
        public string consignment_no
        {
            get { return consignmentno; }
            set
            {
                if (value != null) { consignmentno = value; }
                PropertyChanged(this, new PropertyChangedEventArgs("consignment_no"));
            }
        }

        private Int64? origincd = null;
        /// <summary>
        /// Numeric origin code, normally set by the origindesc setter rather than directly.
        /// </summary>
        public Int64? origin
        {
            get { return origincd; }
            set { origincd = value; PropertyChanged(this, new PropertyChangedEventArgs("origin")); }
        }

        private string create_by = null;
        public string createby
        {
            get { return create_by; }
            set
            {
                create_by = value;
                PropertyChanged(this, new PropertyChangedEventArgs("createby"));
            }
        }

        private string update_by = null;
        public string updateby
        {
            get { return update_by; }
            set
            {
                update_by = value;
                PropertyChanged(this, new PropertyChangedEventArgs("updateby"));
            }
        }

        private string origin_desc = null;

        public string origindesc
        {
            get { return origin_desc; }
            set
            {
                if (value != null)
                { origin_desc = value; }
                // A non-blank value must equal the Text of an entry in OriginItemSource; that
                // entry's Value becomes the origin code, and the consignment picker is refetched
                // for the current origin and destination pair. A blank value, as Reset sets, is
                // stored without a lookup and leaves origin as it was.
                if (value != null && value.Trim() != "")
                {
                    origin = Convert.ToInt32(OriginItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    // A null code concatenates as nothing, so with origin 12 and no destination
                    // yet the query ends in "12&destination=".
                    GetDropdownItems(Constants.Srv_GetConsignmentPickerValues + origin + "&destination=" + destination, "Consignment");
                }
                PropertyChanged(this, new PropertyChangedEventArgs("origindesc"));
            }
        }

        private Int64? destinationcd = null;
        public Int64? destination
        {
            get { return destinationcd; }
            set
            {
                destinationcd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("destination"));
            }
        }

        private string destination_desc = null;
        public string destinationdesc
        {
            get { return destination_desc; }
            set
            {
                if (value != null)
                { destination_desc = value; }
                // Same rule as origindesc, using DestinationItemSource; when both descriptions are
                // set in turn, the consignment picker is fetched twice, the second time with both
                // codes.
                if (value != null && value.Trim() != "")
                {
                    destination = Convert.ToInt32(DestinationItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    GetDropdownItems(Constants.Srv_GetConsignmentPickerValues + origin + "&destination=" + destination, "Consignment");
                }
                PropertyChanged(this, new PropertyChangedEventArgs("destinationdesc"));
            }
        }

        private int? modeoftransport = null;
        /// <summary>
        /// Numeric transport code, normally set by the mode_of_transportdesc setter.
        /// </summary>
        public int? mode_of_transport
        {
            get { return modeoftransport; }
            set { modeoftransport = value; PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transport")); }
        }
        private string modeoftransportdesc = null;
        public string mode_of_transportdesc
        {
            get { return modeoftransportdesc; }
            set
            {
                // Unlike the origin and destination setters, a null value is ignored entirely,
                // including the change notice; a blank value is stored without looking up a code.
                if (value != null)
                {
                    modeoftransportdesc = value;
                    if (value != null && value.Trim() != "")
                    {
                        mode_of_transport = Convert.ToInt32(ModeOfTransportItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    }
                    PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transportdesc"));
                }
            }
        }

        private string msg;
        /// <summary>
        /// Set by SaveManifest and shown as the body of its result alert.
        /// </summary>
        public string Msg
        {
            get { return msg; }
            set
            {
                msg = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Msg"));
            }
        }

        private string msgtype;
        /// <summary>
        /// Set by SaveManifest and used as the title of its result alert.
        /// </summary>
        public string MsgType
        {
            get { return msgtype; }
            set
            {
                msgtype = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MsgType"));
            }
        }

        private bool iseditable;
        /// <summary>
        /// Set true by Reset and when a record loads; this class never sets it false.
        /// </summary>
        public bool IsEditable
        {
            get { return iseditable; }
            set
            {
                iseditable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsEditable"));
            }
        }

        private ObservableCollection<string> _ConsignmentList;
        /// <summary>
        /// Consignment numbers offered for linking; it is replaced after each origin or destination
        /// change and shrinks as consignments are added to the grid.
        /// </summary>
        public ObservableCollection<string> ConsignmentList
        {
            get { return _ConsignmentList; }
            set
            {
                _ConsignmentList = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ConsignmentList"));
            }
        }

        private ObservableCollection<ConsigGrid> _GridSource;
        /// <summary>
        /// Consignments linked to the manifest; it can be null before the first link or load, and
        /// GetConsignmentRecDetails and SaveManifest both allow for that.
        /// </summary>
        public ObservableCollection<ConsigGrid> GridSource
        {
            get { return _GridSource; }
            set
            {
                _GridSource = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GridSource"));
            }
        }

        public ConsigGrid Selected { get; set; }

        /// <summary>
        /// Each list and item-source pair comes from one GetDropdownItems call: the string list
        /// holds each item's Text for display, and the item source keeps the full items so a chosen
        /// text can be mapped back to its code.
        /// </summary>
        public List<string> ModeOfTransportList { get; set; }
        public List<SelectListItem> ModeOfTransportItemSource { get; set; }
        public List<string> OriginList { get; set; }
        public List<SelectListItem> OriginItemSource { get; set; }
        public List<string> DestinationList { get; set; }
        public List<SelectListItem> DestinationItemSource { get; set; }

        /// <summary>
        /// Long-lived helper used only to send error logs from catch blocks; the service calls
        /// themselves use short-lived ServiceHelper instances in using blocks.
        /// </summary>
        ServiceHelper objSerHpr = new ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();

        private string c_remarks;
        public string remarks
        {
            get { return c_remarks; }
            set { c_remarks = value; PropertyChanged(this, new PropertyChangedEventArgs("remarks")); }
        }

        public ICommand SaveCommand { get; protected set; }
        public ICommand ResetCommand { get; protected set; }
        public ICommand NewCommand { get; protected set; }
        public ICommand AddConsignmentCommand { get; protected set; }
        /// <summary>
        /// Loads all three picker lists synchronously before wiring the commands, so the item
        /// sources exist before any description setter runs, including those fired by loading a
        /// selected record at the end.
        /// </summary>
        public ManifestViewModel()
        {
            GetDropdownItems(Constants.Srv_GetPickerValues + Constants.ModeofTransport_Module, "ModeOfTransport");
            GetDropdownItems(Constants.Srv_GetLocationPickerValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Origin_Meaning, "Origin");
            GetDropdownItems(Constants.Srv_GetLocationPickerValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Destination_Meaning, "Destination");
            AddConsignmentCommand = new Command(async () => await GetConsignmentRecDetails());
            SaveCommand = new Command(async () => await SaveManifest());
            ResetCommand = new Command(Reset);
            // Both null and -1 mean there is no record to edit.
            if (Selected_Id != null && Selected_Id != -1) { GetSelectedRecordDetails(); }
        }

        /// <summary>
        /// UrlContent is the full request URL, and ObjectNm picks the target: "Origin",
        /// "Destination" and "ModeOfTransport" fill a text list and its item source, "Consignment"
        /// fills ConsignmentList with texts only, and any other name discards the response. A blank
        /// response leaves the current lists untouched, and a failed call or bad JSON is only
        /// logged.
        /// </summary>
        public void GetDropdownItems(string UrlContent, string ObjectNm)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper serviceHelper = new ServiceHelper())
                {
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                    string apiResult = serviceHelper.GetWebServiceJsonResponse(UrlContent);
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);
                    if (!string.IsNullOrWhiteSpace(apiResult))
                    {
                        List<SelectListItem> result = JsonConvert.DeserializeObject<List<SelectListItem>>(apiResult);
                        List<string> values = new List<string>();
                        ObservableCollection<string> consignments = new ObservableCollection<string>();
                        // Consignment texts go into an ObservableCollection instead, because that
                        // list is later edited in place as consignments are linked.
                        if (ObjectNm != "Consignment")
                        {
                            foreach (var item in result)
                            {
                                values.Add(item.Text);
                            }
                        }
                        switch (ObjectNm)
                        {
                            case "Origin":
                                OriginList = values;
                                OriginItemSource = result;
                                break;
                            case "Destination":
                                DestinationList = values;
                                DestinationItemSource = result;
                                break;
                            case "ModeOfTransport":
                                ModeOfTransportList = values;
                                ModeOfTransportItemSource = result;
                                break;
                            case "Consignment":
                                foreach (var item in result)
                                {
                                    consignments.Add(item.Text);
                                }
                                ConsignmentList = consignments;
                                break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Links the consignment named by consignment_no: it refuses one already in the grid,
        /// fetches its details, appends a copy to the grid, adds its pieces and weight to the
        /// running totals and then removes it from the picker.
        /// </summary>
        public async Task GetConsignmentRecDetails()
        {
            if (consignment_no != null && consignment_no != "")
            {
                // Working on the existing collection lets the add below show in the bound grid; a
                // new collection is needed only before the first link.
                ObservableCollection<ConsigGrid> oc = GridSource;
                if (oc == null)
                {
                    oc = new ObservableCollection<ConsigGrid>();
                }
                try
                {
                    var exists = oc.Where(x => x.ConsignmentNumber == consignment_no).FirstOrDefault();
                    if (exists != null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Info", "Selected consignment is already linked", "OK");
                        return;
                    }

                    using (ServiceHelper serviceHelper = new ServiceHelper())
                    {
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                        string apiResult = serviceHelper.GetWebServiceJsonResponse(Constants.Srv_GetConsignmentValues + consignment_no);
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);
                        if (!string.IsNullOrWhiteSpace(apiResult))
                        {
                            ConsigGrid result = JsonConvert.DeserializeObject<ConsigGrid>(apiResult);
                            oc.Add(new ConsigGrid { ConsignmentId = result.ConsignmentId, ConsignmentNumber = result.ConsignmentNumber, ConsignorId = result.ConsignorId, ConsignorName = result.ConsignorName, ConsigneeName = result.ConsigneeName, Weight = result.Weight, NoofPieces = result.NoofPieces });
                            // With no_of_pieces "3" and a consignment of 2 pieces the total
                            // becomes "5"; when the field is empty the consignment's count is
                            // taken as is, and a null count leaves the total unchanged.
                            if (no_of_pieces != null && no_of_pieces != "" && result.NoofPieces != null)
                            {
                                no_of_pieces = (Convert.ToInt32(no_of_pieces) + Convert.ToInt32(result.NoofPieces)).ToString();
                            }
                            else if (result.NoofPieces != null)
                            {
                                no_of_pieces = result.NoofPieces.ToString();
                            }
                            if (weight != null && weight != "" && result.Weight != null)
                            {
                                // Same rule for weight using decimal arithmetic, so "1.5" plus
                                // 2.25 gives "3.75" in a culture whose decimal separator is a
                                // point.
                                weight = (Convert.ToDecimal(weight) + Convert.ToDecimal(result.Weight)).ToString();
                            }
                            else if (result.Weight != null)
                            {
                                weight = result.Weight.ToString();
                            }
                            // Reassigning raises the change notice, which is what shows the grid
                            // when oc was newly created.
                            GridSource = oc;
                            var ocSource = ConsignmentList;
                            // Removing the number from the picker stops it being picked again; the
                            // selection is cleared only when the number was found there.
                            var consig = ocSource.Where(x => x == consignment_no).FirstOrDefault();
                            if (consig != null)
                            {
                                ocSource.Remove(consig);
                                ConsignmentList = ocSource;
                                consignment_no = "";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Info", "Please select consignment", "OK");
            }
        }

        /// <summary>
        /// Validates the form, then on a background task saves the header, stamps the returned id
        /// on every grid row and saves the rows, and finally reports the outcome and resets the
        /// form after full success.
        /// </summary>
        public async Task SaveManifest()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The loading overlay stays up until this using block ends, including while the
                // validation alerts show.
                using (UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                {
                    // Checks the backing field modeoftransportdesc, which matches the property
                    // because its setter never stores null.
                    if (pickup_datetime == null || String.IsNullOrEmpty(no_of_pieces) || String.IsNullOrEmpty(weight) ||
                        String.IsNullOrEmpty(origindesc) || String.IsNullOrEmpty(destinationdesc) || String.IsNullOrEmpty(modeoftransportdesc))
                    {
                        await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error,
                                                                        Constants.Msg_AllMandatory,
                                                                        Constants.Msg_Options_Ok);
                        return;
                    }

                    if (GridSource == null || GridSource.Count <= 0)
                    {
                        await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error,
                                                                        Constants.Msg_ConsMandatory,
                                                                        Constants.Msg_Options_Ok);
                        return;
                    }

                    bool IsSuccess = false;
                    // The service calls run off the UI thread; their outcome comes back through
                    // IsSuccess, Msg and MsgType, which are read after the await.
                    await Task.Run(() =>
                    {
                        using (ServiceHelper serviceHelper = new ServiceHelper())
                        {
                            JsonSerializerSettings serializeSettings = new JsonSerializerSettings();
                            serializeSettings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
                            // A fresh instance carries only the fields the service needs, with the
                            // current user as both creator and updater; building it runs the
                            // constructor, so the picker lists are fetched again for it and its
                            // origindesc and destinationdesc setters map the texts to codes
                            // through those lists.
                            string manifest = JsonConvert.SerializeObject(new ManifestViewModel
                            {
                                manifest_id = manifest_id,
                                pickup_datetime = pickup_datetime,
                                origin = origin,
                                origindesc = origindesc,
                                destination = destination,
                                destinationdesc = destinationdesc,
                                no_of_pieces = no_of_pieces,
                                weight = weight,
                                mode_of_transport = mode_of_transport,
                                manifest_number = manifest_number,
                                airwaybill_no = airwaybill_no,
                                remarks = remarks,
                                createby = Application.Current.Properties[Constants.App_Prop_UserId].ToString(),
                                updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString()
                            }, serializeSettings);

                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                            ResponseResult saveresult = serviceHelper.SaveData(Constants.Srv_SaveManifest, manifest);
                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                            // A header code of -1 means failure; any other code is taken as the
                            // saved manifest's id.
                            if (saveresult.code != -1)
                            {
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                manifest_id = Convert.ToInt32(saveresult.code);
                                if (GridSource != null && GridSource.Count > 0)
                                {
                                    foreach (var item in GridSource)
                                    {
                                        // Every row gets the new id so the row save links it to
                                        // this manifest.
                                        item.ManifestNumberId = Convert.ToInt32(this.manifestid);
                                    }
                                }

                                string child = JsonConvert.SerializeObject(GridSource, serializeSettings);
                                ResponseResult childResult = serviceHelper.SaveData(Constants.Srv_SaveManifestChild, child);
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                                // Starts from the error text; MsgType becomes "Success" for any
                                // row result other than -1, but the success text, IsSuccess and
                                // the navigation need a code of exactly 1.
                                Msg = Constants.Msg_Common_Error;
                                MsgType = childResult.code != -1 ? "Success" : "Error";
                                if (childResult.code == 1)
                                {
                                    Msg = Constants.Msg_Saved_Success;
                                    IsSuccess = true;
                                    // Posted to the main thread because this code runs inside
                                    // Task.Run.
                                    Device.BeginInvokeOnMainThread(RaiseNavigateToHistory);
                                }
                            }
                            else
                            {
                                Msg = Constants.Msg_Common_Error;
                                MsgType = "Error";
                            }
                        }
                    });
                    await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                    // Only after the user dismisses the alert is the form cleared and the view's
                    // ResetLables callback run.
                    if (IsSuccess) { Reset(); ResetLables(); }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
                await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_Common_Error, Constants.Msg_Options_Ok);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Wraps the NavigateToHistory field in a method so it can be posted to the main thread.
        /// </summary>
        private async void RaiseNavigateToHistory()
        {
            NavigateToHistory();
        }
        /// <summary>
        /// Returns the form to a blank new manifest: current time as pickup, cleared codes and
        /// texts, id zero, and empty picker and grid collections. The blank description strings are
        /// stored without lookups, so the explicit nulls for origin, destination and
        /// mode_of_transport are what clear the codes.
        /// </summary>
        public void Reset()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                IsEditable = true;
                pickup_datetime = DateTime.Now;
                origin = null;
                origindesc = "";
                destination = null;
                destinationdesc = "";
                no_of_pieces = null;
                weight = null;
                manifest_number = null;
                manifest_id = 0;
                mode_of_transport = null;
                mode_of_transportdesc = "";
                consignment_no = "";
                airwaybill_no = "";
                Msg = null;
                MsgType = null;
                remarks = "";
                // Assigning new collections rather than clearing the old ones raises the change
                // notices for both bindings.
                ConsignmentList = new ObservableCollection<string>();
                GridSource = new ObservableCollection<ConsigGrid>();
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Loads the manifest whose id is in Selected_Id into this instance, then loads its rows.
        /// </summary>
        public void GetSelectedRecordDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper serviceHelper = new ServiceHelper())
                {
                    string apiResult = serviceHelper.GetWebServiceJsonResponse(Constants.Srv_GetManifestRecDetails + Selected_Id);
                    // Cleared before deserializing, because Json.NET builds the result through the
                    // public constructor, which would otherwise see the id and load the record
                    // again.
                    Selected_Id = -1;
                    if (!string.IsNullOrWhiteSpace(apiResult))
                    {
                        // Deserializing also runs the result's setters, so its origindesc and
                        // destinationdesc are resolved against the lists its own constructor just
                        // loaded.
                        ManifestViewModel result = JsonConvert.DeserializeObject<ManifestViewModel>(apiResult);
                        if (result != null)
                        {
                            IsEditable = true;
                            manifest_id = result.manifest_id;
                            manifest_number = result.manifest_number;
                            // Set through the field, so no change notice is raised for it.
                            consignmentno = "";
                            pickup_datetime = result.pickup_datetime;
                            // Setting origindesc before destinationdesc fetches the consignment
                            // picker once with the old destination and again with both codes of
                            // the loaded record.
                            origindesc = result.origindesc;
                            destinationdesc = result.destinationdesc;
                            weight = result.weight;
                            airwaybill_no = result.airwaybill_no;
                            // Read from the result's backing field, which that instance's
                            // mode_of_transportdesc setter fills.
                            mode_of_transportdesc = result.modeoftransportdesc;
                            no_of_pieces = result.no_of_pieces;
                            remarks = result.remarks;
                            // Must follow the manifest_id assignment, since the row request is
                            // built from it.
                            GetSelectedRecordChildDetails();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Replaces GridSource with the rows stored for manifest_id; an empty response or a null
        /// JSON result keeps the current grid.
        /// </summary>
        public void GetSelectedRecordChildDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper serviceHelper = new ServiceHelper())
                {
                    string apiResult = serviceHelper.GetWebServiceJsonResponse(Constants.Srv_GetManifestRecChildDetails + manifest_id);
                    if (!string.IsNullOrWhiteSpace(apiResult))
                    {
                        ObservableCollection<ConsigGrid> result = JsonConvert.DeserializeObject<ObservableCollection<ConsigGrid>>(apiResult);
                        if (result != null)
                        {
                            GridSource = result;
                        }
                    }
                    // Repeats the reset of GetSelectedRecordDetails, so the id is also cleared
                    // when this method is called on its own.
                    Selected_Id = -1;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
    /// <summary>
    /// One consignment row of the manifest grid, used as the JSON shape for a consignment lookup,
    /// for the row save and for the row load; SaveManifest fills ManifestNumberId just before the
    /// rows are sent.
    /// </summary>
    public class ConsigGrid
    {
        public long ConsignmentId { get; set; }
        public string ConsignmentNumber { get; set; }
        public int? ManifestNumberId { get; set; }
        public Int64? ConsignorId { get; set; }
        public string ConsignorName { get; set; }
        public string ConsigneeName { get; set; }
        public int? NoofPieces { get; set; }
        public decimal? Weight { get; set; }
    }
}
