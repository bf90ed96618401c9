/*
 * Drives an off-load entry screen where manifest, air waybill (AWB) and consignment numbers are
 * picked from dropdowns that narrow one another. The constructor loads three master lists from web
 * services through GetDropdownItems. Each list also gets a bound ObservableCollection of display
 * strings. Setting one of the three number properties can call a FilterBy method, which clears and
 * refills the other two collections from the master lists. The static TriggeredBy flag decides
 * which setter may start filtering, so a filter's own writes to the other numbers do not start
 * further filters. SaveOffload posts the selection and remarks, and Reset restores the full lists.
 */
using ValvoLix.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;
using ValvoLix.Helpers;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged from every setter so bound views refresh; the dropdown collections
    /// are changed in place with Clear and Add during filtering.
    /// </summary>
    public class OffLoadViewModel : INotifyPropertyChanged
    {
        #region ModelProperties
        /// <summary>
        /// Starts with an empty handler, so the setters can raise the event without a null check
        /// even when nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (e, n) => { };

        /// <summary>
        /// Callback supplied by the page. Reset calls it and SaveOffload calls it after a
        /// successful save, so it must be assigned before either runs.
        /// </summary>
        public Action ResetLables;
        /// <summary>
        /// Callback supplied by the page and queued onto the main thread after a successful save;
        /// it must be assigned before saving.
        /// </summary>
        public Action NavigateToHistory;
        private string manifestno;
        private string airwaybillno;
        private string consignmentno;
        private string _remarks, update_by;
        private string msg;
        private string msgtype;
        private bool iseditable;
        /// <summary>
        /// Writes the entry and exit log lines that bracket each method; the entry call sits before
        /// each try block, so a failure reading userid there is not caught.
        /// </summary>
        public LoggerHelper ObjLogger = new LoggerHelper();

        /// <summary>
        /// Read at each use. The user id must be in Application.Current.Properties, otherwise it
        /// throws.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();

        //Status To Check triggering source
        public static string TriggeredBy = "";
        /// <summary>
        /// In a static field initializer the current method is the static constructor, so its
        /// declaring type gives this class's name as the log source.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// Master manifest list. The filters match Text against a manifest number and read Value as
        /// the AWB number, so each entry pairs one manifest with one AWB.
        /// </summary>
        private List<SelectListItem> _AllManifestNoList;
        /// <summary>
        /// Manifest strings shown in the dropdown; the filters narrow it in place and Reset refills
        /// it from the master list.
        /// </summary>
        private ObservableCollection<string> _ManifestNoList;

        /// <summary>
        /// Master AWB list; only Reset reads it, copying each Text back into AWBNoList.
        /// </summary>
        private List<SelectListItem> _AllAWBNoList;
        private ObservableCollection<string> _AWBNoList;

        /// <summary>
        /// Master consignment list. Text is the consignment number and Value is the manifest number
        /// it belongs to, as FilterByManifestNo and FilterByConsignmentNo match it.
        /// </summary>
        private List<SelectListItem> _AllCnsigNoList;
        private ObservableCollection<string> _CnsigNoList;
        #endregion

        #region ViewModel

        //Added For Logging
        ServiceHelper objSerHpr = new ServiceHelper();

        #endregion

        #region Constructor
        /// <summary>
        /// The loads run synchronously one after another. A list whose response is blank, or whose
        /// load fails, stays null, and later Count or foreach calls on it throw inside the callers'
        /// try blocks.
        /// </summary>
        public OffLoadViewModel()
        {
            GetDropdownItems(Constants.Srv_GetAllConsignmentNoList, "Consignment");
            GetDropdownItems(Constants.Srv_GetAllManifestNoList, "Manifest");
            GetDropdownItems(Constants.Srv_GetAllAirwayBillNoList, "AWB");

            // The command runs SaveOffload without waiting for it. Errors inside its try are
            // reported there by an alert.
            SaveCommand = new Command(async () => await SaveOffload());
            ResetCommand = new Command(Reset);

        }
        #endregion

        #region Properties

        /// <summary>
        /// A null value is ignored entirely: no store and no notification. An empty string is
        /// stored and notified but never filters.
        /// </summary>
        public string manifest_number
        {
            get => manifestno;
            set
            {
                if (value != null)
                {
                    manifestno = value;
                    // Filters only when no filter has run yet ("") or when the last filter handed
                    // control to this field. Writes made while TriggeredBy names another field
                    // just store the value.
                    if (TriggeredBy == "Manifest" || TriggeredBy == "")
                    {
                        if (manifestno != null && manifestno != "")
                        {
                            FilterByManifestNo();
                        }
                    }
                    // Raised after filtering, so the view sees the new value together with the
                    // refilled lists.
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(manifest_number)));
                }
            }
        }
        public string airwaybill_no
        {
            get => airwaybillno;
            set
            {
                if (value != null)
                {
                    airwaybillno = value;
                    // FilterByAWBNo sets TriggeredBy to "Manifest" when it finishes, so a second
                    // AWB pick does not filter again until TriggeredBy is "AWB" or empty.
                    if (TriggeredBy == "AWB" || TriggeredBy == "")
                    {
                        if (airwaybillno != null && airwaybillno != "")
                        {
                            FilterByAWBNo();
                        }
                    }
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(airwaybill_no)));
                }
            }
        }

        /// <summary>
        /// Same null and empty handling as manifest_number.
        /// </summary>
        public string consignment_no
        {
            get => consignmentno;
            set
            {
                if (value != null)
                {
                    consignmentno = value;
                    // FilterByManifestNo ends with TriggeredBy set to "Consignment", which is what
                    // lets a following consignment pick filter.
                    if (TriggeredBy == "Consignment" || TriggeredBy == "")
                    {
                        if (consignmentno != null && consignmentno != "")
                        {
                            FilterByConsignmentNo();
                        }
                    }
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(consignment_no)));
                }
            }
        }
        public string remarks
        {
            get { return _remarks; }
            set
            {
                _remarks = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(remarks)));
            }
        }
        /// <summary>
        /// Set during SaveOffload from the stored user id; it is not part of the JSON that is sent.
        /// </summary>
        public string updateby
        {
            get { return update_by; }
            set
            {
                update_by = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(updateby)));
            }
        }
        /// <summary>
        /// Message text and MsgType are filled by SaveOffload, shown in its alert, and cleared by
        /// Reset.
        /// </summary>
        public string Msg
        {
            get => msg;
            set
            {
                msg = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Msg)));
            }
        }
        public string MsgType
        {
            get => msgtype;
            set
            {
                msgtype = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(MsgType)));
            }
        }
        /// <summary>
        /// Reset sets this to true; nothing shown here sets it to false.
        /// </summary>
        public bool IsEditable
        {
            get => iseditable;
            set
            {
                iseditable = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsEditable)));
            }
        }
        /// <summary>
        /// Property setters replace the whole collection and notify; filtering instead mutates the
        /// current instance.
        /// </summary>
        public ObservableCollection<string> ManifestNoList
        {
            get { return _ManifestNoList; }
            set
            {
                _ManifestNoList = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ManifestNoList)));
            }
        }


        public ObservableCollection<string> AWBNoList
        {
            get { return _AWBNoList; }
            set
            {
                _AWBNoList = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(AWBNoList)));
            }
        }

        public ObservableCollection<string> CnsigNoList
        {
            get { return _CnsigNoList; }
            set
            {
                _CnsigNoList = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(CnsigNoList)));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Narrows the AWB and consignment lists to the chosen manifest and picks an AWB for it.
        /// </summary>
        public void FilterByManifestNo()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                #region AWBList
                // Setting the flag first makes the writes to consignment_no and airwaybill_no
                // below store values without starting their own filters.
                TriggeredBy = "Manifest";

                //Reset Dropdown Lists
                consignment_no = "";


                // Both lists are assumed loaded; a null list throws here and the catch logs it.
                if (CnsigNoList.Count > 0)
                {
                    CnsigNoList.Clear();
                }

                if (AWBNoList.Count > 0)
                {
                    AWBNoList.Clear();
                }

                //Filter list based on the selected item from Master List
                var AWbList = _AllManifestNoList.Where(x => x.Text == manifest_number).ToList();

                // Example: manifest entries {M1,A1} and {M1,A2} with M1 chosen give AWBNoList [A1,
                // A2], and airwaybill_no ends as A2 because the last match wins.
                if (AWbList.Any())
                {

                    foreach (var item in AWbList)
                    {
                        //Add to filter list
                        AWBNoList.Add(item.Value);
                        if (manifest_number != null)
                        {
                            airwaybill_no = item.Value;
                        }
                    }

                }
                #endregion

                #region ConsignmentList

                //Filter list based on the selected item from Master List
                var ConsignmentList = _AllCnsigNoList.Where(x => x.Value == manifest_number).ToList();

                // Consignments whose Value equals the manifest number are listed by their Text.
                // With no matches, the consignment list stays empty.
                if (ConsignmentList.Any())
                {

                    foreach (var item in ConsignmentList)
                    {                        
                        //Add to filter list
                        CnsigNoList.Add(item.Text);
                    }

                }
                #endregion

                // Hands filtering to the consignment field, so picking a consignment next narrows
                // the lists again. Manifest and AWB picks do not filter while this value stays.
                TriggeredBy = "Consignment";
                
            }
            catch (Exception ex)
            {
                //Added for Logger
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }
        /// <summary>
        /// Narrows the manifest list to manifests paired with the chosen AWB and clears the
        /// consignment list; it does not select a manifest.
        /// </summary>
        public void FilterByAWBNo()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                // Set before clearing so the two empty-string writes below do not start filters.
                TriggeredBy = "AWB";
                //Reset Dropdown Lists
                manifest_number = "";
                consignment_no = "";

                // Several manifest entries can share one AWB, so the list may end with more than
                // one manifest or with duplicates.
                if (ManifestNoList.Count > 0)
                {
                    ManifestNoList.Clear();
                }

                if (CnsigNoList.Count > 0)
                {
                    CnsigNoList.Clear();
                }

                //Filter list based on the selected item from Master List
                var ManList = _AllManifestNoList.Where(x => x.Value == airwaybill_no).ToList();

                if (ManList.Any())
                {
                    foreach (var item in ManList)
                    {
                        //Add to filter list
                        ManifestNoList.Add(item.Text);
                    }

                }

                // Lets the next manifest pick run FilterByManifestNo, which then fills the AWB and
                // consignment lists for that manifest.
                TriggeredBy = "Manifest";
            }
            catch (Exception ex)
            {
                //Added for Logger
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);

        }
        /// <summary>
        /// Resolves a chosen consignment to its manifest and then to that manifest's AWBs, filling
        /// both narrowed lists and selecting values.
        /// </summary>
        public void FilterByConsignmentNo()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {

                // TriggeredBy stays "Consignment" afterwards, so the manifest_number and
                // airwaybill_no writes below store values without filtering.
                TriggeredBy = "Consignment";

                //Clear ManifestList list and filter it to match the consignment no
                if (ManifestNoList.Count > 0)
                {
                    ManifestNoList.Clear();
                }

                //Clear AWBList list and filter it to match the consignment no
                if (AWBNoList.Count > 0)
                {
                    AWBNoList.Clear();
                }

                #region Filter

                // The lookup below takes the first consignment entry with this Text. If none
                // matches, reading its Value throws and the catch logs it, leaving both lists
                // empty.
                manifest_number = "";
                airwaybill_no = "";

                //Step 1 :- Filter the original Cnsig dropdown with the selected value 
                var consignmentEntry = _AllCnsigNoList.Where(x => x.Text == consignment_no).FirstOrDefault();


                //Step 2 :- Get its Manifest Number
                string consignmentManifestNo = consignmentEntry.Value;

                //Step 3 :- Filter the original Manilist with this man no
                var manifestEntries = _AllManifestNoList.Where(x => x.Text == consignmentManifestNo).ToList();

                // Example: consignment {C1,M1} and manifest entries {M1,A1} and {M1,A2}. Choosing
                // C1 gives ManifestNoList [M1, M1] and manifest_number M1.
                if (manifestEntries.Any())
                {

                    //Step 4 :- Add Manifest No to Dropdown
                    foreach (var item in manifestEntries)
                    {
                        ManifestNoList.Add(item.Text);
                        manifest_number = item.Text;
                    }

                }


                //Step 5 :- Filter the Manilist with this Man No and take AWBNo
                var tmpAWBlist = _AllManifestNoList.Where(x => x.Text == manifest_number).ToList();

                // Continuing the example, the two M1 entries give AWBNoList [A1, A2] and
                // airwaybill_no A2. If no manifest matched, manifest_number is "" and normally
                // nothing is added.
                if (tmpAWBlist.Any())
                {

                    //Step 6 :- Add AWBNo to Dropdown
                    foreach (var item in tmpAWBlist)
                    {
                        AWBNoList.Add(item.Value);
                        airwaybill_no = item.Value;
                    }

                }


                #endregion

            }
            catch (Exception ex)
            {
                //Added for Logger
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        #endregion

        #region Property Commands

        public ICommand SaveCommand { get; protected set; }
        public ICommand ResetCommand { get; protected set; }

        #endregion
        #region Save and Reset Methods
        /// <summary>
        /// ObjectNm picks the target: "AWB", "Manifest" or "Consignment". Any other name fetches
        /// and parses the data but stores nothing.
        /// </summary>
        public void GetDropdownItems(string UrlContent, string ObjectNm)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper ObjSerHelper = new ServiceHelper())
                {
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);

                    // Runs synchronously on the calling thread; in the constructor it therefore
                    // blocks until each response arrives.
                    string WsResponse = ObjSerHelper.GetWebServiceJsonResponse(UrlContent);

                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);

                    // A null or blank response leaves both the shown and the master list
                    // unchanged, which after construction means null.
                    if (!string.IsNullOrWhiteSpace(WsResponse))
                    {
                        List<SelectListItem> ItemLst = JsonConvert.DeserializeObject<List<SelectListItem>>(WsResponse);

                        ObservableCollection<string> tmplist = new ObservableCollection<string>();
                        // Only Text is shown; Value is kept in the master list for the filters to
                        // use.
                        foreach (var item in ItemLst)
                        {
                            tmplist.Add(item.Text);
                        }

                        switch (ObjectNm)
                        {
                            case "AWB":
                                AWBNoList = tmplist;
                                _AllAWBNoList = ItemLst;
                                break;
                            case "Manifest":
                                ManifestNoList = tmplist;
                                _AllManifestNoList = ItemLst;
                                break;
                            case "Consignment":
                                CnsigNoList = tmplist;
                                _AllCnsigNoList = ItemLst;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse or network errors are sent to the service log and are not shown to the
                // user.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Validates, posts the off-load record on a worker thread, then shows the result and
        /// resets the form on success.
        /// </summary>
        public async Task SaveOffload()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                // The loading overlay is disposed when the using block ends, after the result
                // alert has been dismissed.
                using (UserDialogs.Instance.Loading("Loading...", null, null, true, MaskType.Black))
                {
                    // Blocks the save only when a number is missing and remarks are also empty.
                    // With remarks filled in, incomplete numbers are still sent.
                    if (string.IsNullOrEmpty(manifest_number) || string.IsNullOrEmpty(airwaybill_no) || string.IsNullOrEmpty(consignment_no))
                    {
                        if (string.IsNullOrEmpty(remarks))
                        {
                            await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_AllMandatory, Constants.Msg_Options_Ok);
                            return;
                        }

                    }

                    bool IsSuccess = false;

                    // Exceptions from the service call travel through the await to the catch
                    // below.
                    await Task.Run(() =>
                    {
                        using (ServiceHelper ObjSerHelper = new ServiceHelper())
                        {
                            // Reads the stored user id again here; a missing id throws and leads
                            // to the generic error alert.
                            updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString();

                            string OffLoadJsonString = JsonConvert.SerializeObject(new mobile_offload
                            {
                                manifest_number = manifest_number,
                                airwaybill_no = airwaybill_no,
                                consignment_no = consignment_no,
                                remarks = remarks
                            });

                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);

                            ResponseResult saveResult = ObjSerHelper.SaveData(Constants.Srv_SaveOffload, OffLoadJsonString);

                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);

                            // Starts as the error message and is replaced only on success. A code
                            // of -1 is the only value treated as failure.
                            Msg = Constants.Msg_Common_Error;
                            MsgType = saveResult.code != -1 ? "Success" : "Error";
                            if (saveResult.code != -1)
                            {

                                Msg = Constants.Msg_Saved_Success;
                                IsSuccess = true;

                                // Navigation is queued for the main thread and not awaited, so it
                                // can begin before the result alert appears.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    NavigateToHistory();
                                });
                            }
                        }
                    });
                    // MsgType, either "Success" or "Error", is used as the alert title.
                    await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                    // Reset already calls ResetLables, so on success the labels are reset twice.
                    if (IsSuccess)
                    {
                        Reset();
                        ResetLables();
                    }

                }
            }

            catch (Exception ex)
            {
                // Logs locally rather than through the service logger the other methods use, then
                // shows a generic error.
                ObjLogger.Log(LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid);
                await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_Common_Error, Constants.Msg_Options_Ok);
            }

            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Clears every entry field and message and fills each dropdown again from its full master
        /// list.
        /// </summary>
        public void Reset()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);

            try
            {
                // "Reset" matches none of the setters' checks, so the empty writes below do not
                // filter. Later picks also do not filter until TriggeredBy becomes "" or a field
                // name.
                TriggeredBy = "Reset";
                IsEditable = true;
                manifest_number = "";
                consignment_no = "";
                airwaybill_no = "";
                Msg = null;
                MsgType = null;
                remarks = "";

                // Lists are refilled in AWB, manifest, consignment order. A null master list
                // throws here, and the lists after it are not refilled.
                if (AWBNoList.Count > 0)
                {
                    AWBNoList.Clear();
                }
                foreach (var item in this._AllAWBNoList)
                {
                    //Add to filter list
                    AWBNoList.Add(item.Text);
                }

                if (ManifestNoList.Count > 0)
                {
                    ManifestNoList.Clear();
                }
                foreach (var item in this._AllManifestNoList)
                {
                    //Add to filter list
                    ManifestNoList.Add(item.Text);
                }

                if (CnsigNoList.Count > 0)
                {
                    CnsigNoList.Clear();
                }
                foreach (var item in this._AllCnsigNoList)
                {
                    //Add to filter list
                    CnsigNoList.Add(item.Text);
                }
                // Runs last, after the data is restored. Inside the try, a missing callback is
                // only logged.
                ResetLables();
            }
            catch (Exception ex)
            {
                //Added For Logger
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);

            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        #endregion    
    }
}
