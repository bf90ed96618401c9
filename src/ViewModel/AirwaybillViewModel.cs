/*
 * Backs a Xamarin.Forms screen for entering or editing an airwaybill and linking manifests to it,
 * using blocking JSON calls to a web service through ServiceHelper. The constructor first loads
 * the picker lists. When the static Selected_Id names a record, it then loads that record and its
 * linked manifest rows; the lists must come first because the description setters turn picker text
 * into codes by looking it up in them. Several setters have side effects: a new carrier name
 * clears the number and refetches the number list, and setting origin or destination refetches the
 * manifest list once both codes are non-null. LinkSelectedManifest moves a manifest from
 * ManifestList into GridSource, and SaveAWB validates, saves the header, then saves the GridSource
 * rows stamped with the returned id. Caught exceptions are sent to the service log, and Reset and
 * ResetByconsole clear the form.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValvoLix.ViewModel
{
    public class AirwaybillViewModel : INotifyPropertyChanged
    {
        #region "Property"
        /// <summary>
        /// Static, so it carries the chosen record from the caller into the next instance that is
        /// built; null or -1 means an empty form. GetSelectedRecordDetails and
        /// GetSelectedRecordChildDetails set it back to -1 once it has been used, so a later screen
        /// opens blank.
        /// </summary>
        public static long? Selected_Id { get; set; }

        /// <summary>
        /// Read at each use, so it is the signed-in user's id. The user id property must exist, or
        /// it throws.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Holds this class's name, read once by reflection when the type initializes, and tags
        /// each log entry the methods below write.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

        /// <summary>
        /// Service calls in the methods below each open their own ServiceHelper in a using block,
        /// which hides this field inside that block. The catch blocks are outside that scope, so
        /// they use this shared instance to send error logs.
        /// </summary>
        private ServiceHelper objSerHpr = new ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();
        public ICommand AddManifestCommand { get; protected set; }
        public ICommand ResetCommand { get; protected set; }
        public ICommand SaveCommand { get; protected set; }
        /// <summary>
        /// Starts with an empty handler, so every setter can raise the event without a null check,
        /// even before a view subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// These List properties are plain auto-properties: GetDropdownItems replaces them without
        /// raising PropertyChanged. The ItemSource lists keep the Text/Value pairs that the
        /// description setters search by Text to find a code.
        /// </summary>
        public List<string> AgentList { get; set; }
        public List<SelectListItem> AgentItemSource { get; set; }
        public List<string> ConsoleDirectList { get; set; }
        public List<SelectListItem> ConsoleDirectListItemSource { get; set; }
        public List<string> ConsigneeList { get; set; }
        public List<string> CarrierNameList { get; set; }
        public List<SelectListItem> CarrierNameItemSource { get; set; }
        public List<string> OriginList { get; set; }
        public List<SelectListItem> OriginItemSource { get; set; }
        public List<string> DestinationList { get; set; }
        public List<SelectListItem> DestinationItemSource { get; set; }
        /// <summary>
        /// Called on the main thread after the header and manifest saves both succeed. It must be
        /// assigned before SaveAWB runs, because it is invoked without a null check.
        /// </summary>
        public Action NavigateToHistory;

        private long c_airwaybill_id;
        public long airwaybill_id
        {
            get { return c_airwaybill_id; }
            set
            {
                c_airwaybill_id = value;
                PropertyChanged(this, new PropertyChangedEventArgs("airwaybill_id"));
            }
        }
        private string c_airwaybill_no;
        public string airwaybill_no
        {
            get { return c_airwaybill_no; }
            set
            {
                c_airwaybill_no = value;
                PropertyChanged(this, new PropertyChangedEventArgs("airwaybill_no"));
            }
        }
        private bool iseditable;
        public bool IsEditable
        {
            get { return iseditable; }
            set
            {
                iseditable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsEditable"));
            }
        }
        private DateTime c_departure_date;
        public DateTime departure_date
        {
            get { return c_departure_date; }
            set
            {
                c_departure_date = value;
                PropertyChanged(this, new PropertyChangedEventArgs("departure_date"));
            }
        }
        private DateTime? c_received_date;
        /// <summary>
        /// Backed by c_received_date. Only GetSelectedRecordDetails sets it, and only for a
        /// receiving person; the SaveAWB snapshot does not include it.
        /// </summary>
        public DateTime? arrival_date
        {
            get { return c_received_date; }
            set
            {
                c_received_date = value;
                PropertyChanged(this, new PropertyChangedEventArgs("arrival_date"));
            }
        }        
        /// <summary>
        /// Holds a number. agent_namedesc sets it to the Value of the matching AgentItemSource
        /// entry, or to 0 when no agent text is given.
        /// </summary>
        private long c_agent_name;
        public long agent_name
        {
            get { return c_agent_name; }
            set
            {
                c_agent_name = value;
                PropertyChanged(this, new PropertyChangedEventArgs("agent_name"));
            }
        }
        private string c_shipper_name;
        public string shipper_name
        {
            get { return c_shipper_name; }
            set
            {
                c_shipper_name = value;
                PropertyChanged(this, new PropertyChangedEventArgs("shipper_name"));
            }
        }
        private string c_agent_address;
        public string agent_address
        {
            get { return c_agent_address; }
            set
            {
                c_agent_address = value;
                PropertyChanged(this, new PropertyChangedEventArgs("agent_address"));
            }
        }
        private string c_shipper_address;
        public string shipper_address
        {
            get { return c_shipper_address; }
            set
            {
                c_shipper_address = value;
                PropertyChanged(this, new PropertyChangedEventArgs("shipper_address"));
            }
        }        
        private string c_typecd;
        public string typecd
        {
            get { return c_typecd; }
            set
            {
                c_typecd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("typecd"));
            }
        }

        private string c_carrier_name;
        public string carrier_name
        {
            get { return c_carrier_name; }
            set
            {
                // Null and the current name are ignored. Any other value, including the empty string
                // Reset assigns, clears the number and refetches the number list for that name.
                if (value != null && value != c_carrier_name)
                {
                    c_carrier_name = value;
                    carrier_number = "";
                    GetDropdownItems(Constants.Srv_GetCarrierNoValues + c_carrier_name, "CarrierNo");
                    PropertyChanged(this, new PropertyChangedEventArgs("carrier_name"));
                }
            }
        }
        private string c_carrier_number;
        public string carrier_number
        {
            get { return c_carrier_number; }
            set
            {
                // Null is dropped with no event, so a null from a loaded record keeps the previous
                // number. The empty string is stored, which is how the carrier_name setter clears
                // it.
                if(value != null)
                {
                    c_carrier_number = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("carrier_number"));
                }
               
            }
        }
        private string c_basic_amount;
        public string basic_amount
        {
            get { return c_basic_amount; }
            set
            {
                c_basic_amount = value;
                PropertyChanged(this, new PropertyChangedEventArgs("basic_amount"));
            }
        }
        private string c_other_charges;
        public string other_charges
        {
            get { return c_other_charges; }
            set
            {
                c_other_charges = value;
                PropertyChanged(this, new PropertyChangedEventArgs("other_charges"));
            }
        }
        private string c_airway_charge;
        public string airway_charge
        {
            get { return c_airway_charge; }
            set
            {
                c_airway_charge = value;
                PropertyChanged(this, new PropertyChangedEventArgs("airway_charge"));
            }
        }
        private string consigneenm;
        public string consignee_name
        {
            get { return consigneenm; }
            set
            {
                // Null keeps the previous consignee but still raises the event.
                if (value != null)
                {
                    consigneenm = value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("consignee_name"));
            }
        }

        private string c_origin_code;
        public string origin_code
        {
            get { return c_origin_code; }
            set
            {
                // Unlike destination_code, null is stored here. Empty strings count as set, so
                // clearing both codes to "" still fetches a manifest list for the empty pair.
                c_origin_code = value;
                if (c_origin_code != null && destination_code != null)
                {
                    GetDropdownItems(Constants.Srv_GetManifestValues + origin_code + "&dest=" + destination_code, "Manifest");
                }
                PropertyChanged(this, new PropertyChangedEventArgs("origin_code"));
            }
        }

        private string c_gst;
        public string gst
        {
            // The getter always returns "18", whatever was assigned. So a loaded record shows "18"
            // and SaveAWB sends "18"; the setter stores "18" as well and only raises the event.
            get { return "18"; }
            set
            {
                c_gst = "18";
                PropertyChanged(this, new PropertyChangedEventArgs("gst"));
            }
        }
        private string c_discount;
        public string discount
        {
            get { return c_discount; }
            set
            {
                c_discount = value;
                PropertyChanged(this, new PropertyChangedEventArgs("discount"));
            }
        }
        private decimal? c_rate;
        public decimal? rate
        {
            get { return c_rate; }
            set
            {
                c_rate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("rate"));
            }
        }
        private string c_total_charge;
        public string total_charge
        {
            get { return c_total_charge; }
            set
            {
                c_total_charge = value;
                PropertyChanged(this, new PropertyChangedEventArgs("total_charge"));
            }
        }
        private string c_chargeable_weight;
        public string chargeable_weight
        {
            get { return c_chargeable_weight; }
            set
            {
                c_chargeable_weight = value;
                PropertyChanged(this, new PropertyChangedEventArgs("chargeable_weight"));
            }
        }
        private string c_manifest_number;
        public string manifest_number
        {
            get { return c_manifest_number; }
            set
            {
                c_manifest_number = value;
                PropertyChanged(this, new PropertyChangedEventArgs("manifest_number"));
            }
        }

        private string origin_desc;
        public string origindesc
        {
            get { return origin_desc; }
            set
            {
                // Null keeps the old text. Blank text is stored but leaves origin_code unchanged,
                // which is why Reset clears origin_code separately.
                if (value != null)
                {
                    origin_desc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    // The text must match an OriginItemSource Text. If nothing matches,
                    // FirstOrDefault returns null and reading Value throws; it also throws if the
                    // origin list never loaded.
                    origin_code = OriginItemSource.Where(x => x.Text == value).FirstOrDefault().Value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("origindesc"));
            }
        }

        private string c_destination_code;
        public string destination_code
        {
            get { return c_destination_code; }
            set
            {
                // Null keeps the old code, but the manifest fetch check and the event still run.
                if (value != null)
                {
                    c_destination_code = value;
                }

                // Reads origin_code through its property. On a fresh instance origin is still null
                // here, so no fetch happens until origin_code is set.
                if(origin_code!= null && c_destination_code != null)
                {
                    GetDropdownItems(Constants.Srv_GetManifestValues + origin_code + "&dest=" + destination_code, "Manifest");
                }
                             
                PropertyChanged(this, new PropertyChangedEventArgs("destination_code"));

            }
        }
        private string destination_desc;
        public string destinationdesc
        {
            get { return destination_desc; }
            set
            {
                // Same rules as origindesc: null keeps the old text, blank keeps the code, and
                // non-blank text must match a DestinationItemSource Text or the lookup throws.
                if (value != null)
                {
                    destination_desc = value;
                }

                if (value != null && value.Trim() != "")
                {
                    destination_code = DestinationItemSource.Where(x => x.Text == value).FirstOrDefault().Value;
                }
                PropertyChanged(this, new PropertyChangedEventArgs("destinationdesc"));

            }
        }
        private string noofpieces;
        /// <summary>
        /// Kept as text. Reset sets it to "" so SaveAWB's mandatory check demands a fresh entry,
        /// while ResetByconsole sets it to "0".
        /// </summary>
        public string no_of_pieces
        {
            get { return noofpieces; }
            set
            {
                noofpieces = value;
                PropertyChanged(this, new PropertyChangedEventArgs("no_of_pieces"));
            }
        }
        private string c_agent_namedesc;
        public string agent_namedesc
        {
            get { return c_agent_namedesc; }
            set
            {
                if (value != null)
                {
                    c_agent_namedesc = value;
                }
                // agent_name is zeroed before any lookup, so null or blank text leaves it 0; for
                // example, Reset's "" gives agent_name 0.
                agent_name = 0;

                if (value != null && value.Trim() != "")
                {
                    // Non-blank text must match an AgentItemSource Text, and its Value must be
                    // numeric text for Convert.ToInt32, or this throws.
                    agent_name = Convert.ToInt32(AgentItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                }
                PropertyChanged(this, new PropertyChangedEventArgs("agent_namedesc"));
            }
        }
        /// <summary>
        /// Raised only while GetSelectedRecordDetails copies a fetched record into the properties.
        /// It is lowered only on that path's success.
        /// </summary>
        public bool isbindingrec;
        private string c_typedesc;
        public string typedesc
        {
            get { return c_typedesc; }
            set
            {
                // Null is ignored and raises no event. Otherwise typecd is cleared before the
                // lookup, so blank text leaves typecd empty and SaveAWB's mandatory check then
                // fails.
                if (value != null)
                {
                    c_typedesc = value;
                    typecd = "";
                    if (value != null && value.Trim() != "")
                    {
                        typecd = ConsoleDirectListItemSource.Where(x => x.Text == value).FirstOrDefault().Value;
                    }
                    PropertyChanged(this, new PropertyChangedEventArgs("typedesc"));
                }
            }
        }
        private string c_actual_weight;
        public string actual_weight
        {
            get { return c_actual_weight; }
            set
            {
                c_actual_weight = value;
                PropertyChanged(this, new PropertyChangedEventArgs("actual_weight"));
            }
        }
        /// <summary>
        /// Kept as text. SaveAWB refuses to save while it contains "false", and Reset sets it back
        /// to "true".
        /// </summary>
        public string isairwaybillvalid = "true";

        private ObservableCollection<string> _CarrierNoList;
        public ObservableCollection<string> CarrierNoList
        {
            get { return _CarrierNoList; }
            set
            {
                _CarrierNoList = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CarrierNoList"));
            }
        }

        private ObservableCollection<string> _ManifestList;
        /// <summary>
        /// Replaced whole by GetDropdownItems when origin and destination are both set.
        /// LinkSelectedManifest removes each number it links, so one manifest can't be picked
        /// twice.
        /// </summary>
        public ObservableCollection<string> ManifestList
        {
            get { return _ManifestList; }
            set
            {
                _ManifestList = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ManifestList"));
            }
        }

        private ObservableCollection<ManifestGrid> _GridSource;
        /// <summary>
        /// The manifest rows linked to this airwaybill. SaveAWB requires at least one row and sends
        /// them all in one detail save after stamping each row's awb_id.
        /// </summary>
        public ObservableCollection<ManifestGrid> GridSource
        {
            get { return _GridSource; }
            set
            {
                _GridSource = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GridSource"));
            }
        }

        private string create_by;
        /// <summary>
        /// Set only on the SaveAWB snapshot, where createby and updateby both get the current user
        /// id, on new and existing records alike.
        /// </summary>
        public string createby
        {
            get { return create_by; }
            set
            {
                create_by = value;
                PropertyChanged(this, new PropertyChangedEventArgs("createby"));
            }
        }

        private string update_by;
        public string updateby
        {
            get { return update_by; }
            set
            {
                update_by = value;
                PropertyChanged(this, new PropertyChangedEventArgs("updateby"));
            }
        }


        private string msg;
        /// <summary>
        /// SaveAWB fills Msg and MsgType inside its background task, then shows them as the alert
        /// heading and text.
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
        public string MsgType
        {
            get { return msgtype; }
            set
            {
                msgtype = value;
                PropertyChanged(this, new PropertyChangedEventArgs("MsgType"));
            }
        }

        private int? modeoftransport;
        public int? mode_of_transport
        {
            get { return modeoftransport; }
            set
            {
                modeoftransport = value;
                PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transport"));
            }
        }
        private string modeoftransportdesc;
        public string mode_of_transportdesc
        {
            get { return modeoftransportdesc; }
            set
            {
                // Null is ignored and raises no event. Blank text is stored but keeps the previous
                // mode_of_transport, which is why ResetByconsole nulls mode_of_transport before
                // clearing this.
                if (value != null)
                {
                    modeoftransportdesc = value;
                    if (value != null && value.Trim() != "")
                    {
                        // Non-blank text must match a ModeOfTransportItemSource Text with numeric
                        // Value, or the lookup throws.
                        mode_of_transport = Convert.ToInt32(ModeOfTransportItemSource.Where(x => x.Text == value).FirstOrDefault().Value);
                    }
                    PropertyChanged(this, new PropertyChangedEventArgs("mode_of_transportdesc"));
                }
            }
        }
        public List<ConsoleTariffDetailsGridSelection> ConsoleTarrifData { get; set; }
        public List<DirectTariffDetailsGridSelection> DirectTarrifData { get; set; }

        public List<string> ModeOfTransportList { get; set; }
        public List<SelectListItem> ModeOfTransportItemSource { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// The list fetches come first because GetSelectedRecordDetails, run last, sets description
        /// fields whose setters look codes up in the Origin, Destination, Agent, ConsoleDirect and
        /// ModeOfTransport item sources. Each fetch blocks until the service answers.
        /// </summary>
        public AirwaybillViewModel()
        {
            GetDropdownItems(Constants.Srv_GetPickerValues + Constants.ModeofTransport_Module, "ModeOfTransport");
            GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Origin_Meaning, "Origin");
            GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Destination_Meaning, "Destination");
            GetDropdownItems(Constants.Srv_GetConsoleDirectValues + Constants.AWB_Module, "ConsoleDirect");
            GetDropdownItems(Constants.Srv_GetCarrierNameValues, "CarrierName");
            GetDropdownItems(Constants.Srv_GetAgentValues, "Agent");
            GetDropdownItems(Constants.Srv_GetConsigneeName, "Consignee");
            // The two async commands wrap their tasks in lambdas; ResetCommand calls the
            // synchronous Reset directly.
            AddManifestCommand = new Command(async () =>
            {
                await LinkSelectedManifest();
            });

            SaveCommand = new Command(async () =>
            {
                await SaveAWB();
            });

            ResetCommand = new Command(Reset);

            if (Selected_Id != null && Selected_Id != -1)
            {
                GetSelectedRecordDetails();
            }
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Fetches a JSON array of Text/Value items from UrlContent and stores it in the target
        /// that ObjectNm names. A blank response, a failed call or an unknown ObjectNm leaves all
        /// targets unchanged, and exceptions are logged, not thrown.
        /// </summary>
        public void GetDropdownItems(string UrlContent, string ObjectNm)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                    string jsonResult = objSerHpr.GetWebServiceJsonResponse(UrlContent);
                    ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);

                    if (!string.IsNullOrWhiteSpace(jsonResult))
                    {
                        // A literal JSON null deserializes to null, so the loops below throw and
                        // the catch logs it, with nothing assigned.
                        List<SelectListItem> ItemSource = JsonConvert.DeserializeObject<List<SelectListItem>>(jsonResult);
                        List<string> items = new List<string>();
                        ObservableCollection<string> ManifestVal = new ObservableCollection<string>();
                        ObservableCollection<string> CarrierVal = new ObservableCollection<string>();
                        // The plain text list is built for every target except Manifest, whose
                        // case fills its own collection.
                        if (ObjectNm != "Manifest")
                        {
                            foreach (SelectListItem item in ItemSource)
                            {
                                items.Add(item.Text);
                            }
                        }

                        // Targets that have an item source keep the texts for the picker and the
                        // pairs for lookup; Consignee keeps only the texts. Of the targets, only
                        // CarrierNoList and ManifestList go through setters that raise
                        // PropertyChanged.
                        switch (ObjectNm)
                        {
                            case "CarrierName":
                                CarrierNameList = items;
                                CarrierNameItemSource = ItemSource;
                                break;
                            case "CarrierNo":
                                foreach (SelectListItem item in ItemSource)
                                {
                                    CarrierVal.Add(item.Text);
                                }
                                CarrierNoList = CarrierVal;
                                break;
                            case "ConsoleDirect":
                                ConsoleDirectList = items;
                                ConsoleDirectListItemSource = ItemSource;
                                break;
                            case "Agent":
                                AgentList = items;
                                AgentItemSource = ItemSource;
                                break;
                            case "Origin":
                                OriginList = items;
                                OriginItemSource = ItemSource;
                                break;
                            case "Destination":
                                DestinationList = items;
                                DestinationItemSource = ItemSource;
                                break;
                            case "Manifest":
                                foreach (SelectListItem item in ItemSource)
                                {
                                    ManifestVal.Add(item.Text);
                                }
                                ManifestList = ManifestVal;
                                break;
                            case "ModeOfTransport":
                                ModeOfTransportList = items;
                                ModeOfTransportItemSource = ItemSource;
                                break;
                            case "Consignee":
                                ConsigneeList = items;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Adds the chosen manifest_number to GridSource as a row. It rejects a blank choice or one
        /// already linked, fetches the manifest's details, and copies them into a new row. It then
        /// takes the number out of ManifestList and clears the choice.
        /// </summary>
        public async Task LinkSelectedManifest()
        {
            if (manifest_number != null && manifest_number != "")
            {
                // A null grid is given a new collection, which reaches the view only through the
                // GridSource assignment further down.
                ObservableCollection<ManifestGrid> ObjGridSource = GridSource;
                if (ObjGridSource == null)
                {
                    ObjGridSource = new ObservableCollection<ManifestGrid>();
                }
                try
                {
                    // Rows are matched by manifest number alone; a match shows an alert and links
                    // nothing.
                    ManifestGrid objchk = ObjGridSource.Where(x => x.manifest_number == manifest_number).FirstOrDefault();
                    if (objchk != null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Info", "Selected Manifest number is already linked", "OK");
                        return;
                    }

                    using (ServiceHelper objSerHpr = new ServiceHelper())
                    {
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Debug.ToString(), userid);
                        string jsonResult = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetAWBRecChildDetails + manifest_number);
                        ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Debug.ToString(), userid);

                        if (!string.IsNullOrWhiteSpace(jsonResult))
                        {
                            ManifestGrid ObjJSONRecChild = JsonConvert.DeserializeObject<ManifestGrid>(jsonResult);

                            // Only these four fields are copied; awb_id is filled in later by
                            // SaveAWB, once the header id is known.
                            ObjGridSource.Add(new ManifestGrid
                            {
                                manifest_number = ObjJSONRecChild.manifest_number,
                                manifest_id = ObjJSONRecChild.manifest_id,
                                no_of_pieces = ObjJSONRecChild.no_of_pieces,
                                weight = ObjJSONRecChild.weight
                            });

                            // Assigning the same collection back still raises PropertyChanged, and
                            // it is what publishes a newly created one.
                            GridSource = ObjGridSource;

                            ObservableCollection<string> ObjManfestList = ManifestList;
                            // ManifestList must be non-null here, or Where throws into the catch
                            // after the row was already added. The choice is cleared only when the
                            // number is found in the list.
                            string item = ObjManfestList.Where(x => x == manifest_number).FirstOrDefault();
                            if (item!=null)
                            {
                                ObjManfestList.Remove(item);
                                ManifestList = ObjManfestList;
                                manifest_number = "";
                            }                          
                        }
                        else
                        {
                            // A blank detail response returns with no message, leaving the grid
                            // and list unchanged.
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Info", "Please select manifest", "OK");
            }
        }
        /// <summary>
        /// Validates the form, saves the header, and then saves the linked manifest rows under the
        /// returned id, all while showing a loading overlay. It reports the outcome in one alert
        /// and clears the form only when both saves succeed.
        /// </summary>
        public async Task SaveAWB()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The overlay stays up through the validation alerts and the save, and closes when
                // the using block ends.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...", null, null, true, Acr.UserDialogs.MaskType.None))
                {
                    // Agent and type are checked through their description and code texts;
                    // agent_name itself is not checked. An empty carrier_number fails here, which
                    // happens after any carrier name change.
                    if (string.IsNullOrEmpty(mode_of_transportdesc) || string.IsNullOrEmpty(typecd) || string.IsNullOrEmpty(no_of_pieces) || string.IsNullOrEmpty(agent_namedesc) || string.IsNullOrEmpty(shipper_name) || string.IsNullOrEmpty(shipper_address) || string.IsNullOrEmpty(carrier_name) || string.IsNullOrEmpty(carrier_number) || string.IsNullOrEmpty(airwaybill_no))
                    {
                        await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_AllMandatory, Constants.Msg_Options_Ok);
                        return;
                    }
                    // Uses Contains rather than equality, so any value holding "false" blocks the
                    // save.
                    if (isairwaybillvalid.Contains("false"))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert(Constants.Msg_Airway_No, Constants.Msg_Heading_Alert, Constants.Msg_Options_Ok);
                        return;
                    }
                    if (GridSource == null || GridSource.Count <= 0)
                    {
                        await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_ConsMandatory, Constants.Msg_Options_Ok);
                        return;
                    }
                    // Carries the result out of the background lambda so that Reset runs only
                    // after the user has seen the alert.
                    bool IsSuccess = false;
                    // The service calls run on a pool thread. A return inside the lambda only
                    // leaves the lambda, and the alert below still shows.
                    await Task.Run(() =>
                    {
                        using (ServiceHelper objSerHpr = new ServiceHelper())
                        {
                            // MicrosoftDateFormat writes DateTime values in the \/Date(...)\/
                            // form.
                            JsonSerializerSettings settings = new JsonSerializerSettings
                            {
                                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                            };

                            // The snapshot is a new AirwaybillViewModel, so building it runs the
                            // constructor, which refetches the picker lists. Its setters run too:
                            // carrier_name fetches carrier numbers, and origin_code fetches
                            // manifests once destination_code, set first, is present.
                            // carrier_number is assigned after carrier_name because that setter
                            // clears the number. Empty weights are sent as "0".
                            AirwaybillViewModel objAWB = new AirwaybillViewModel
                            {
                                airwaybill_id = airwaybill_id,
                                airwaybill_no = airwaybill_no,
                                agent_name = agent_name,
                                consignee_name = consignee_name,
                                agent_address = agent_address,
                                airway_charge = airway_charge,
                                rate = rate,
                                basic_amount = basic_amount,
                                carrier_name = carrier_name,
                                carrier_number = carrier_number,
                                departure_date = departure_date,
                                destination_code = destination_code,
                                mode_of_transport = mode_of_transport,
                                discount = discount,
                                gst = gst,
                                no_of_pieces = no_of_pieces,
                                origin_code = origin_code,
                                other_charges = other_charges,
                                shipper_address = shipper_address,
                                shipper_name = shipper_name,
                                total_charge = total_charge,
                                typecd = typecd,
                                actual_weight = string.IsNullOrEmpty(actual_weight) ? "0" : actual_weight,
                                chargeable_weight = string.IsNullOrEmpty(chargeable_weight) ? "0" : chargeable_weight,
                                createby = Application.Current.Properties[Constants.App_Prop_UserId].ToString(),
                                updateby = Application.Current.Properties[Constants.App_Prop_UserId].ToString()
                            };
                            var ObjSaveVal = JsonConvert.SerializeObject(objAWB, settings);
                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                            var ObjResult = objSerHpr.SaveData(Constants.Srv_SaveAWB, ObjSaveVal);
                            ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);
                            // A code of -1 means the header save failed. Any other code is taken
                            // as the record id through Convert.ToInt32 and stamped on each grid
                            // row as awb_id before the rows are saved in one call.
                            if (ObjResult.code != -1)
                            {
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBEntry, Constants.Log_Type.Info.ToString(), userid);
                                airwaybill_id = Convert.ToInt32(ObjResult.code);

                                if (GridSource != null && GridSource.Count > 0)
                                {
                                    foreach (ManifestGrid ObjGrid in GridSource)
                                    {
                                        ObjGrid.awb_id = Convert.ToInt32(airwaybill_id);
                                    }
                                }
                                var ObjSaveValDtl = JsonConvert.SerializeObject(GridSource, settings);
                                var ObjResultDtl = objSerHpr.SaveData(Constants.Srv_SaveAWBChild, ObjSaveValDtl);
                                ObjLogger.Log(LogClassName, Constants.LogKeyWord_DBExit, Constants.Log_Type.Info.ToString(), userid);

                                // Msg starts as the common error. Only a detail code of exactly 1
                                // replaces it with the success text, sets IsSuccess and navigates.
                                Msg = Constants.Msg_Common_Error;
                                MsgType = ObjResultDtl.code == -1 ? "Error" : "Success";
                                if (ObjResultDtl.code == 1)
                                {
                                    Msg = Constants.Msg_Saved_Success;
                                    IsSuccess = true;
                                    // NavigateToHistory is sent to the main thread because this
                                    // code runs inside Task.Run.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        NavigateToHistory();
                                    });
                                }
                            }
                            else
                            {
                                // The failed header save is reported by the dialog below; this
                                // exits only the background lambda.
                                MsgType = "Error";
                                Msg = Constants.Msg_Common_Error;
                                return;
                            }
                        }
                    });
                    // Shows the outcome set in the lambda. Reset runs only on success, so a failed
                    // save keeps the user's input on screen.
                    await Application.Current.MainPage.DisplayAlert(MsgType, Msg, "OK");
                    if (IsSuccess)
                    {
                        Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                // Also reached by exceptions thrown inside the background lambda, which resurface
                // at its await.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
                await Application.Current.MainPage.DisplayAlert(Constants.Msg_Heading_Error, Constants.Msg_Common_Error, Constants.Msg_Options_Ok);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Clears the carrier, route, charges, mode and linked manifests, but keeps the airwaybill
        /// number, agent, shipper and type fields, and it reloads no picker lists.
        /// </summary>
        public void ResetByconsole()
        {
            try
            {
                rate = null;
                basic_amount = "0";
                // carrier_name is cleared before carrier_number because the name setter empties
                // the number; when the name was already "", the setter does nothing.
                carrier_name = "";
                carrier_number = "";
                destination_code = "";
                discount = "0";
                airway_charge = "0";
                gst = "18";
                no_of_pieces = "0";
                origin_code = "";
                other_charges = "0";
                total_charge = "";
                actual_weight = "0";
                chargeable_weight = "0";
                origindesc = "";
                destinationdesc = "";
                // mode_of_transport is nulled first because the blank description below leaves it
                // untouched.
                mode_of_transport = null;
                mode_of_transportdesc = "";
                // Replaced after the codes, because clearing both codes to "" can start a manifest
                // fetch that would otherwise refill the list.
                ManifestList = new ObservableCollection<string>();
                GridSource = new ObservableCollection<ManifestGrid>();

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Returns the form to a new, empty airwaybill: ids and texts are cleared, charges go to
        /// "0", departure_date becomes now and the validity flag is reset. It then reloads five
        /// picker lists; the mode of transport and consignee lists are kept.
        /// </summary>
        public void Reset()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                airwaybill_id = 0;
                airwaybill_no = "";
                agent_name = 0;
                agent_address = "";
                airway_charge = "0";
                rate = null;
                basic_amount = "0";
                // Same order rule as ResetByconsole: the carrier name first, since its setter
                // clears the number.
                carrier_name = "";
                carrier_number = "";
                departure_date = DateTime.Now;
                destination_code = "";
                discount = "0";
                gst = "18";
                no_of_pieces = "";
                origin_code = "";
                other_charges = "0";
                shipper_address = "";
                shipper_name = "";
                total_charge = "0";
                typecd = "";
                actual_weight = "0";
                chargeable_weight = "0";
                origindesc = "";
                destinationdesc = "";
                // Clears typecd again, and agent_namedesc below sets agent_name back to 0.
                typedesc = "";
                isairwaybillvalid = "true";
                agent_namedesc = "";
                // Assigned after the codes for the same reason as in ResetByconsole: clearing the
                // codes can refill ManifestList from the service.
                ManifestList = new ObservableCollection<string>();
                GridSource = new ObservableCollection<ManifestGrid>();
                GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Origin_Meaning, "Origin");
                GetDropdownItems(Constants.Srv_GetLocationPickerCodeValues + Constants.OriginDestination_Module + "&meaning=" + Constants.Destination_Meaning, "Destination");
                GetDropdownItems(Constants.Srv_GetConsoleDirectValues + Constants.AWB_Module, "ConsoleDirect");
                GetDropdownItems(Constants.Srv_GetCarrierNameValues, "CarrierName");
                GetDropdownItems(Constants.Srv_GetAgentValues, "Agent");
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Loads the record named by Selected_Id into the properties, sets IsEditable from the user
        /// type, then loads its linked manifest rows. A blank or null response leaves the form as
        /// it was.
        /// </summary>
        public void GetSelectedRecordDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                isbindingrec = true;
                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    String jsonResult = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetSelectedAWBRecDetails + Selected_Id);
                    // Cleared straight after the request and before parsing, so later screens open
                    // blank even when parsing fails.
                    Selected_Id = -1;
                    if (!string.IsNullOrWhiteSpace(jsonResult))
                    {
                        mobile_awbhistory ObjJSON = JsonConvert.DeserializeObject<mobile_awbhistory>(jsonResult);
                        if (ObjJSON != null)
                        {
                            // A receiving person gets a read-only form showing the arrival date;
                            // any other user type can edit.
                            if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() == Constants.ModuleNm_ReceivingPerson)
                            {
                                IsEditable = false;
                                arrival_date = ObjJSON.arrival_date;
                            }
                            else
                            {
                                IsEditable = true;
                            }
                            // airwaybill_id must be set before GetSelectedRecordChildDetails,
                            // which builds its URL from it. typecd and agent_name are then
                            // overwritten from the lists by typedesc and agent_namedesc.
                            airwaybill_id = ObjJSON.airwaybill_id;
                            airwaybill_no = ObjJSON.airwaybill_no;
                            agent_name = ObjJSON.agent_name;
                            agent_address = ObjJSON.agent_address;
                            typecd = ObjJSON.typecd;
                            typedesc = ObjJSON.typedesc;
                            agent_namedesc = ObjJSON.agent_namedesc;
                            airway_charge = ObjJSON.airway_charge;
                            rate = ObjJSON.rate;
                            basic_amount = ObjJSON.basic_amount;
                            carrier_name = ObjJSON.carrier_name;
                            // Follows carrier_name, whose setter clears the number after fetching
                            // that carrier's number list.
                            carrier_number = ObjJSON.carrier_number;
                            departure_date = ObjJSON.departure_date;
                            // destination_code comes before origin_code, so the origin setter
                            // finds both codes and fetches the manifest list for the pair.
                            destination_code = ObjJSON.destination_code;
                            discount = ObjJSON.discount;
                            gst = ObjJSON.gst;
                            no_of_pieces = ObjJSON.no_of_pieces.ToString();
                            origin_code = ObjJSON.origin_code;
                            other_charges = ObjJSON.other_charges;
                            shipper_address = ObjJSON.shipper_address;
                            shipper_name = ObjJSON.shipper_name;
                            total_charge = ObjJSON.total_charge;
                            actual_weight = ObjJSON.actual_weight;
                            chargeable_weight = ObjJSON.chargeable_weight;
                            // These look the codes up again in the loaded lists. A text missing
                            // from a list throws into the catch, which skips every assignment
                            // after it.
                            origindesc = ObjJSON.origindesc;
                            destinationdesc = ObjJSON.destinationdesc;
                            consignee_name = ObjJSON.consignee_name;
                            // The description setter also looks mode_of_transport up from
                            // ModeOfTransportItemSource, so a resave keeps the mode.
                            mode_of_transportdesc = ObjJSON.modeoftransportdesc;
                            GetSelectedRecordChildDetails();
                            isbindingrec = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Fetches the manifest rows linked to airwaybill_id and replaces GridSource with them. A
        /// blank or null response keeps the current rows.
        /// </summary>
        public void GetSelectedRecordChildDetails()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                using (ServiceHelper objSerHpr = new ServiceHelper())
                {
                    String jsonResult = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetSelectedAWBRecChildDetails + airwaybill_id);
                    if (!string.IsNullOrWhiteSpace(jsonResult))
                    {
                        ObservableCollection<ManifestGrid> ObjJSON = JsonConvert.DeserializeObject<ObservableCollection<ManifestGrid>>(jsonResult);
                        if (ObjJSON != null)
                        {
                            GridSource = ObjJSON;
                        }
                    }
                    // Set to -1 here as well, so the record is not reloaded when this method runs
                    // on its own.
                    Selected_Id = -1;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        #endregion


    }
}
