/*
 * Central store of shared strings and small result types: relative service paths that
 * ServiceHelper appends to its base URLs, picklist module names, booking status codes, application
 * property keys, user-facing messages, focus colours and log keywords. Paths ending in "=" expect
 * one value appended, and those ending in "?" expect a query string built by the caller. Every
 * member is a public static field rather than a const, so any code can reassign it at run time and
 * every later reader sees the new value.
 */
using Xamarin.Forms;

namespace ValvoLix.Helper
{
    public class Constants
    {
        /*Service URL*/

        public static string Srv_GetUserDetails = "GetUserDetails?username=";
        public static string Srv_GetConsgLstRec = "GetConsignmentRecords";
        public static string Srv_GetManifestLstRec = "GetManifestRecords";
        public static string Srv_GetAWBLstRec = "GetAWBRecords";
        public static string Srv_GetConsgRecDetails = "GetConsignmentRecordDetails?consigid=";
        public static string Srv_SaveConsg = "SaveConsignment";
        public static string Srv_SaveManifest = "SaveManifest";
        public static string Srv_SaveOffload = "SaveOffload";
        public static string Srv_SaveAWB = "SaveAWB";
        public static string Srv_CheckAWBNoIsvaild = "CheckAWBNoIsvaild?awbno=";
        public static string Srv_GetCarrierDetailsDirect = "GetCarrierDetailsDirect?carrierno=";
        public static string Srv_GetCarrierDetailsConsole = "GetCarrierDetailsConsole?AgentName=";
        public static string Srv_GetManifestRecDetails = "GetManifestRecordDetails?manifestid=";
        /// <summary>
        /// The value is a manifest-detail path ending in "manifestid=", so the id appended here
        /// must be a manifest id.
        /// </summary>
        public static string Srv_GetAWBRecChildDetails = "Mobile_GetManifestRecordDetails?manifestid=";
        public static string Srv_GetManifestRecChildDetails = "GetManifestRecordChildDetails?manifestid=";
        public static string Srv_GetConsignmentRecChildDetails = "GetConsignmentRecordChildDetails?consignmentid=";
        public static string Srv_GetSelectedAWBRecDetails = "GetAWBRecordDetails?awbid=";
        public static string Srv_GetSelectedAWBRecChildDetails = "GeAWBRecordChildDetails?awbid=";
        public static string Srv_SaveManifestChild = "SaveManifestChild";
        public static string Srv_SaveConsignmentChild = "SaveConsignmentChild";
        public static string Srv_SaveAWBChild = "SaveAWBChild";
        public static string Srv_GetPickerValues = "GetDropdownValues?module=";
        public static string Srv_GetLocationPickerValues = "GetLocations?module=";
        public static string Srv_GetLocationPickerCodeValues = "GetLocationsCode?module=";
        public static string Srv_UpdateConsignmentStatus = "UpdateConsignmentStatus?";
        public static string Srv_UpdateAWBStatus = "UpdateAWBStatus?";
        public static string Srv_SendDeliveryStatusMail = "SendDeliveryStatusMail?consignmentno=";
        public static string Srv_CheckConsignmentNo = "CheckConsignmentNo?";
        public static string Srv_CheckAWBNo = "CheckAWBNo?";
        /// <summary>
        /// Srv_GetConsignorsLst and Srv_GetConsigneeName both hold "GetConsignersList", so either
        /// one requests the same list.
        /// </summary>
        public static string Srv_GetConsignorsLst = "GetConsignersList";
        public static string Srv_GetAllProfileLst = "GetAllProfileList";
        public static string Srv_GetPickupLstRec = "GetPickupRecords?PickupPersonId=";
        public static string Srv_GetDeliveryLstRec = "GetDeliveryRecords?DeliveryPersonId=";
        public static string Srv_GetReceivingLstRec = "GetReceivingRecords?PersonId=";
        public static string Srv_GetConsignmentPickerValues = "GetConsignmentList?origin=";
        public static string Srv_GetConsignmentValues = "GetConsignmentDetails?ConsignmentNumber=";
        public static string Srv_GetManifestValues = "GetManifestNumbers?origin=";
        public static string Srv_GetAgentValues = "GetAgentList";
        public static string Srv_GetConsigneeName = "GetConsignersList";
        public static string Srv_GetCarrierNameValues = "GetCarrierNames";
        public static string Srv_GetCarrierNoValues = "GetCarrierNumbers?carriernm=";
        public static string Srv_GetConsoleDirectValues = "GetConsoleDirect?module=";
        /// <summary>
        /// The value names a PDF operation taking an InputID; GetWebServiceStreamResponse is the
        /// method that prefixes paths with WebServicePDFURL and returns the body as bytes.
        /// </summary>
        public static string Srv_GetManifestPDFStream = "GeneratePDF?InputID=";
        public static string Srv_GetAllConsignmentNoList = "GetAllConsignmentNoList";
        public static string Srv_GetAllManifestNoList = "GetAllManifestNoList";
        public static string Srv_GetAllAirwayBillNoList = "GetAllAirwayBillNoList";
        public static string Srv_UpdateSignature = "UpateConsignementSignature";
        public static string Srv_GetBasicRateForConsole = "GetBasicRateForConsole?";
        public static string Srv_GetBasicRateForDirect = "GetBasicRateForDirect?";
        public static string Srv_GetCarrierNoList = "getCarrierNoList?";
        /*Service Request*/
        public static string Srv_GetConsignorContactNo = "GetConsignorContactNo?";
        /// <summary>
        /// The path ends at "userid=", so the caller appends the user id and anything the operation
        /// needs after it.
        /// </summary>
        public static string Srv_SaveDeviceDetails = "InsertOrRemoveDeviceDetails?userid=";
        public static string Srv_SendDeliveryStatusSMS = "SendDeliveryStatusSMS?consignmentno=";

        /* /Picklist Modules*/
        public static string ModeofTransport_Module = "Mode of Transport";
        /// <summary>
        /// Module names contain spaces, and OriginDestination_Module contains a '$'. Plain string
        /// concatenation onto a "module=" path passes these characters through unchanged.
        /// </summary>
        public static string ModeofPayment_Module = "Mode of Payment";
        public static string ModeofPackaging_Module = "Method of Packaging";
        public static string OriginDestination_Module = "Origin$Destination";
        public static string AWB_Module = "AirwayBill";

        /*Meaning*/
        public static string Origin_Meaning = "Origin";
        /// <summary>
        /// Origin_Meaning and Destination_Meaning are the two names that OriginDestination_Module
        /// joins with '$'.
        /// </summary>
        public static string Destination_Meaning = "Destination";
        public static string ModuleNm_Customer = "Customer";
        public static string ModuleNm_PickupPerson = "Pickup Person";
        public static string ModuleNm_DeliverPerson = "Deliver Person";
        public static string ModuleNm_ConnectingPerson = "Connecting Person";
        public static string ModuleNm_ReceivingPerson = "Receiving Person";

        /*Default Values*/
        public static string NewBookingStatus = "Booking Initiated";
        /// <summary>
        /// NewBookingStatus is display text, while each StatusCd_ value is a short code of two or
        /// three capital letters; the two kinds are not interchangeable.
        /// </summary>
        public static string StatusCd_BookingCancelled = "BC";
        public static string StatusCd_BookingPickedup = "PU";
        public static string StatusCd_BookingDepartured = "DP";
        public static string StatusCd_ReceivedatDestination= "RDH";
        public static string StatusCd_Delivered = "DEL";
        public static string StatusCd_Returned = "RTD";

        /* Initial Values */
        public static long Cur_ConsgId = -1; //New Consg Booking

        /* Application Properties*/
        public static string App_Prop_UserId = "AppUserId";
        /// <summary>
        /// These are keys into Application.Current.Properties. The userid properties of
        /// ServiceHelper, Loading and TextColorConverter index it with App_Prop_UserId, and that
        /// indexer throws when the key was never stored.
        /// </summary>
        public static string App_Prop_UserType = "AppUserType";
        public static string App_Prop_UserTypeCd = "AppUserTypeCd";
        public static string App_Prop_IsUserLoggedIn = "IsAppUserLoggedIn";

        /* LogInfo */
        public static string App_Log = "InsertLog";

        /*Message */
        public static string Msg_Saved_Success = "Saved Successfully";
        public static string Msg_Logout_Confirm = "Do You Wish to Logout ?";
        public static string Msg_ExitApp_Confirm = "Do You Wish to Exit Application ?";
        public static string Msg_ExitEditandNew = "Do You Wish to Exit Edit and Create New ?";
        public static string Msg_CancelBooking = "Do You Wish to Cancel the Booking with Charges ?";
        public static string Msg_PickupBooking = "Do You Wish to Update Status as 'Pickedup Booking' ?";
        public static string Msg_ForgotPassword = "Please Contact ELRIVIO Admin";
        public static string Msg_StatusUpdated = "Status Updated Successfully";
        public static string Msg_BookingCanceled = "Booking Cancelled Successfully";
        public static string Msg_Heading_Alert = "Alert";
        public static string Msg_Heading_Error = "Error";
        public static string Msg_Heading_Info = "Info";
        /// <summary>
        /// ServiceHelper.SaveData and SetSignatureWebService overwrite ResponseResult.msg with
        /// either Msg_Saved_Success or this text, depending on the returned code.
        /// </summary>
        public static string Msg_Common_Error = "OOPS Something went wrong. Please try again";
        public static string Msg_Options_Yes = "Yes";
        public static string Msg_Options_Ok = "Ok";
        public static string Msg_Options_Cancel ="Cancel";
        
        /// <summary>
        /// Ends in a space so a number can be appended directly, e.g. "Minimum Rate should be " +
        /// 250 reads "Minimum Rate should be 250".
        /// </summary>
        public static string Msg_ActualRate_Warning = "Minimum Rate should be ";
        public static string Msg_Airway_No = "AirwayBill No is Already Exists";
        public static string Msg_Airwayno = "AirwayBill No is Mandatory";
        public static string Msg_AllMandatory = "Please Enter all mandatory filed(s)";
        public static string Msg_NoofPiecesValidation = "Give dimensions for the entered no of pieces";
        public static string Msg_ConsMandatory = "Please Link consignment(s)";
        public static string Msg_ValidMobileNo = "Please Enter Valid Mobile Number";
        public static string Msg_BarcodeSuccess = "Scaned Successfully";
        public static string Msg_BarcodeAWBFailed = "Scaned Item is Not an AWB";
        public static string Msg_BarcodeConsignmentFailed = "Scaned Item is Not a Consignment";

        //*color*/
        public static Color FocusColor = Xamarin.Forms.Color.FromHex("#6695a9");
        /// <summary>
        /// Both colours are created once, when the class is first used, and the same values are
        /// shared by every reader.
        /// </summary>
        public static Color UnFocusColor = Xamarin.Forms.Color.Gray;

        /*LogInfo*/
        public static string LogKeyWord_Seperator = "' , '";
        /// <summary>
        /// ServiceHelper passes LogKeyWord_Entry and LogKeyWord_Exit to LoggerHelper.Log at the
        /// start and end of its request methods.
        /// </summary>
        public static string LogKeyWord_Entry = "Entry";
        public static string LogKeyWord_Exit = "Exit";
        public static string LogKeyWord_Loop = "Loop";
        public static string LogKeyWord_DBEntry = "DBEntry";
        public static string LogKeyWord_DBExit = "DBExit";
        public static string LogKeyWord_Navigate = "Navigate";
        public static string LogKeyWord_Return = "Return";
        /// <summary>
        /// ServiceHelper sends these names as text through ToString, e.g. Log_Type.Error becomes
        /// "Error", so renaming a member changes the logged value.
        /// </summary>
        public enum Log_Type
        {
            Debug,
            Info,
            Warning,
            Error
        }
        /// <summary>
        /// The explicit values make (int)Log_Status.True equal 1 and (int)Log_Status.False equal 0,
        /// whatever order the members are declared in.
        /// </summary>
        public enum Log_Status
        {
            True = 1,
            False = 0
        }

    }

    /// <summary>
    /// A plain text and value pair with public setters and no validation.
    /// </summary>
    public class SelectListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// ServiceHelper fills this from reply JSON with Json.NET. Success is judged from code:
    /// SetSignatureWebService accepts only 1, and SaveData accepts anything except -1. After
    /// deserialisation msg is always overwritten locally, while responsetxt keeps whatever the
    /// reply carried.
    /// </summary>
    public class ResponseResult
    {
        public int code { get; set; }
        public string msg { get; set; }
        public string responsetxt { get; set; }
    }

    /// <summary>
    /// usertype is nullable, so a missing or null value in the source gives null rather than 0.
    /// </summary>
    public class UserResult
    {
        public long userid { get; set; }
        public int? usertype { get; set; }
    }

    /// <summary>
    /// The three ids can be set only through the constructor, so an instance does not change after
    /// it is built.
    /// </summary>
    public class SetVisiblity
    {
        public string LabelId { get; private set; }
        public string ControlId { get; private set; }
        public string RowId { get; private set; }

        /// <summary>
        /// The TxtId argument becomes ControlId.
        /// </summary>
        public SetVisiblity(string Labelid, string TxtId, string Rowid)
        {
            LabelId = Labelid;
            ControlId = TxtId;
            RowId = Rowid;
        }
    }
}
