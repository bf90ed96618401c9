/*
 * Scans a CODE_128 barcode, checks it against a web service chosen by the logged-in user's role,
 * and posts a status update for it. Delivery users validate a consignment number; all other roles
 * validate an air waybill number. The constructor wires ScanCommand and can start a scan at once.
 * ScanBarcode fills ScannedCode, runs one of the two Check methods, reads the static flag that
 * method set, and shows or hides the action controls to match. For delivery users,
 * BtnSignature_Clicked and BtnProceed_Clicked capture a PNG signature into Signature, and
 * BtnStatus_Clicked then sends the status, signature and SMS requests before Reset clears the
 * view.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanAndUpdateStatus : ContentView
    {
        /// <summary>
        /// PNG bytes of the drawn signature. BtnProceed_Clicked and BtnStatus_Clicked set it, and
        /// Reset sets it back to null. BtnStatus_Clicked uploads it only when it is non-null and
        /// non-empty.
        /// </summary>
        private byte[] Signature;
        /// <summary>
        /// Read at each use, so a later login changes it. The user id property must be set.
        /// </summary>
        private static string userid => Application.Current.Properties[Helper.Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Evaluated in the static initializer, so GetCurrentMethod returns the type initializer
        /// and DeclaringType is this class. The result is the class-name tag passed to every log
        /// call.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// Used only to post caught exceptions to the remote log. Each web-service call creates and
        /// disposes its own ServiceHelper.
        /// </summary>
        Helper.ServiceHelper objSerHpr = new Helper.ServiceHelper();
        public Helpers.LoggerHelper ObjLogger = new Helpers.LoggerHelper();
        /// <summary>
        /// Assigned in the constructor to run ScanBarcode each time it executes. The protected
        /// setter keeps outside code from replacing it.
        /// </summary>
        public ICommand ScanCommand { get; protected set; }

        /// <summary>
        /// Static, so every instance of this view shares these flags. Each Check method sets its
        /// flag to false first and to true only on response code 1, so the caller must read the
        /// flag straight after the call.
        /// </summary>
        public static bool IsvalidConsignment = false;
        public static bool IsvalidAWBNo = false;

        /// <summary>
        /// When IsScan is true, the scanner opens as soon as the view is built.
        /// </summary>
        public ScanAndUpdateStatus(Boolean IsScan)
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                InitializeComponent();

                // The async lambda awaits ScanBarcode, so each command execution runs one complete
                // scan-and-validate pass.
                ScanCommand = new Command(async () => await ScanBarcode());

                if (IsScan)
                {
                    // Not awaited, so the constructor returns while the scan is still running.
                    // ScanBarcode catches and logs its own exceptions.
                    ScanBarcode();
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Opens the camera scanner, puts the decoded text into ScannedCode, and validates it
        /// synchronously. The validation result decides which of Message, BtnStatus, Remarks and
        /// BtnSignature are shown. Any exception, including one from the permission helpers or the
        /// scanner, is logged and leaves the controls as they were.
        /// </summary>
        private async Task ScanBarcode()
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The status returned here is discarded. The helper on the next line handles the
                // camera permission before the scanner starts.
                await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                await Helper.CheckPermission.CheckPermissions(Permission.Camera);
                var scanner = new MobileBarcodeScanner();
                var options = new MobileBarcodeScanningOptions();
                // Restricts decoding to CODE_128 barcodes.
                options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.CODE_128, BarcodeFormat.CODE_128 };
                var scanResult = await scanner.Scan(options);
                ScannedCode.Text = scanResult.Text;

                // Delivery users scan consignment numbers and go through the signature path. Every
                // other role scans air waybill numbers and uses the single BtnStatus button.
                if (Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_DeliverPerson)
                {
                    // Blocks on a network call until the flag is set.
                    CheckIsValidConsignment();
                    if (IsvalidConsignment)
                    {
                        Message.Text = Helper.Constants.Msg_BarcodeSuccess;
                        // The delivered and returned buttons stay hidden even on success.
                        // BtnProceed_Clicked shows them only after a signature has been captured.
                        BtnStatus.IsVisible = false;
                        BtnDeliveredStatus.IsVisible = false;
                        BtnReturnedStatus.IsVisible = false;
                        Remarks.IsVisible = true;
                        BtnSignature.IsVisible = true;
                    }
                    else
                    {
                        Message.Text = Helper.Constants.Msg_BarcodeConsignmentFailed;
                        BtnStatus.IsVisible = false;
                        BtnDeliveredStatus.IsVisible = false;
                        BtnReturnedStatus.IsVisible = false;
                        Remarks.IsVisible = false;
                        BtnSignature.IsVisible = false;
                    }
                }
                else
                {
                    // Delivered and returned apply only to delivery users, so they are hidden for
                    // other roles whatever the validation result.
                    BtnDeliveredStatus.IsVisible = false;
                    BtnReturnedStatus.IsVisible = false;

                    CheckIsValidAWBNo();
                    if (IsvalidAWBNo)
                    {
                        Message.Text = Helper.Constants.Msg_BarcodeSuccess;
                        BtnStatus.IsVisible = true;
                        Remarks.IsVisible = true;
                    }
                    else
                    {
                        Message.Text = Helper.Constants.Msg_BarcodeAWBFailed;
                        BtnStatus.IsVisible = false;
                        Remarks.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Asks the consignment-check service whether ScannedCode is a known consignment number and
        /// sets IsvalidConsignment. An empty or whitespace response leaves iResult at -1, so the
        /// flag stays false. Example: a response with code 0 gives iResult 0 and the flag stays
        /// false. A thrown exception is logged and also leaves the flag false.
        /// </summary>
        public void CheckIsValidConsignment()
        {
            IsvalidConsignment = false;
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                int iResult = -1;
                using (Helper.ServiceHelper objServiceHelper = new Helper.ServiceHelper())
                {
                    // This local shadows the static userid property but reads the same application
                    // property.
                    string userid = Application.Current.Properties[Helper.Constants.App_Prop_UserId].ToString();
                    ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                    // The code is trimmed and escaped, so spaces or '&' inside it cannot split the
                    // query string.
                    string strResult = objServiceHelper.GetWebServiceJsonResponse(Helper.Constants.Srv_CheckConsignmentNo + "consigno=" + Uri.EscapeDataString(ScannedCode.Text.Trim()));
                    if (!string.IsNullOrWhiteSpace(strResult))
                    {
                        Helper.ResponseResult objResponseResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Helper.ResponseResult>(strResult);
                        // Neither branch's Msg is used outside its block. Only the code copied
                        // below affects the result.
                        if (objResponseResult.code != 1)
                        {
                            string Msg = Helper.Constants.Msg_Common_Error;
                        }
                        else
                        {
                            string Msg = Helper.Constants.Msg_StatusUpdated;
                        }
                        // A code of 1 is the only value that makes the flag true.
                        iResult = objResponseResult.code;
                    }
                    ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                }
                if (iResult == 1)
                {
                    IsvalidConsignment = true;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Same flow as CheckIsValidConsignment, but it calls the air waybill service with an
        /// airwaybillno parameter and sets IsvalidAWBNo. Here the scanned text is escaped but not
        /// trimmed.
        /// </summary>
        public void CheckIsValidAWBNo()
        {
            IsvalidAWBNo = false;
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                int iResult = -1;
                using (Helper.ServiceHelper objServiceHelper = new Helper.ServiceHelper())
                {
                    string userid = Application.Current.Properties[Helper.Constants.App_Prop_UserId].ToString();
                    ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                    string strResult = objServiceHelper.GetWebServiceJsonResponse(Helper.Constants.Srv_CheckAWBNo + "airwaybillno=" + Uri.EscapeDataString(ScannedCode.Text));
                    if (!string.IsNullOrWhiteSpace(strResult))
                    {
                        Helper.ResponseResult objResponseResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Helper.ResponseResult>(strResult);
                        if (objResponseResult.code != 1)
                        {
                            string Msg = Helper.Constants.Msg_Common_Error;
                        }
                        else
                        {
                            string Msg = Helper.Constants.Msg_StatusUpdated;
                        }
                        iResult = objResponseResult.code;
                    }
                    ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                }
                // An empty response leaves iResult at -1, and any code other than 1 keeps the flag
                // false.
                if (iResult == 1)
                {
                    IsvalidAWBNo = true;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the status buttons. For delivery users it first requires a non-empty signature.
        /// It then runs the update, signature upload and SMS requests on a background thread and
        /// alerts the user with the outcome. It resets the view only when the final Status is 1.
        /// </summary>
        private async void BtnStatus_Clicked(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                Button btn = (Button)sender;
                // Only the delivery branch reads ClassId. A value of "BtnDeliveredStatus" sends
                // the delivered status, and any other value sends the returned status.
                string triggerfrom = btn.ClassId;

                // The loading overlay closes when this using block ends, including on the early
                // returns for a missing signature.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading..."))
                {
                    string Msg = "";
                    int Status = -1;
                    if (Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_DeliverPerson)
                    {
                        // The pad is re-read here, so Signature reflects the pad as it is now, not
                        // only what BtnProceed_Clicked stored. A null stream or zero bytes shows
                        // an alert and sends nothing.
                        Stream signatureImage = await SignatureView.GetImageStreamAsync(SignatureImageFormat.Png, true);
                        if (signatureImage == null)
                        {
                            await Application.Current.MainPage.DisplayAlert("Error", "Please write your signature to proceed", "OK");
                            return;
                        }
                        else
                        {
                            Signature = ReadAllBytes(signatureImage);
                            if (Signature == null || Signature.Length == 0)
                            {
                                await Application.Current.MainPage.DisplayAlert("Error", "Please write your signature to proceed", "OK");
                                return;
                            }
                        }
                    }
                    // The blocking web calls run off the UI thread. Msg and Status are captured by
                    // the lambda and read after the await.
                    await Task.Run(() =>
                    {
                        using (Helper.ServiceHelper objServiceHelper = new Helper.ServiceHelper())
                        {
                            string userId = Application.Current.Properties[Helper.Constants.App_Prop_UserId].ToString();
                            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                            string StatusCd = "";
                            // Defaults to "awb". Receiving users send the received-at-destination
                            // code and connecting users send the booking-departed code. Delivery
                            // users send delivered or returned with Type "consignment". Any other
                            // role leaves StatusCd empty and still sends the request.
                            string Type = "awb";
                            if (Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_ReceivingPerson)
                            {
                                StatusCd = Helper.Constants.StatusCd_ReceivedatDestination;
                            }
                            else if (Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_ConnectingPerson)
                            {
                                StatusCd = Helper.Constants.StatusCd_BookingDepartured;
                            }
                            else if (Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_DeliverPerson)
                            {
                                StatusCd = (triggerfrom == "BtnDeliveredStatus" ? Helper.Constants.StatusCd_Delivered : Helper.Constants.StatusCd_Returned);
                                Type = "consignment";
                            }
                            // Remarks may be null, in which case an empty string is sent.
                            string strResult = objServiceHelper.GetWebServiceJsonResponse(Helper.Constants.Srv_UpdateAWBStatus + "AWBID=" + Uri.EscapeDataString(ScannedCode.Text.Trim()) + "&updatedby=" + userId + "&Status=" + StatusCd + "&remarks=" + Uri.EscapeDataString(Remarks.Text?.Trim() ?? "") + "&Type=" + Type);
                            // The signature is uploaded whenever bytes are present, before the
                            // update response is examined. Its response is not read.
                            if (Signature != null && Signature.Length > 0)
                            {
                                SignatureClass objSignatureClass = new SignatureClass();
                                objSignatureClass.consignment_number = ScannedCode.Text.Trim();
                                string buffer64 = Convert.ToBase64String(Signature, 0, Signature.Length);
                                objSignatureClass.SignatureStream = buffer64;
                                string json = Newtonsoft.Json.JsonConvert.SerializeObject(objSignatureClass);
                                objServiceHelper.SetSignatureWebService(Helper.Constants.Srv_UpdateSignature, json);
                            }
                            if (!string.IsNullOrWhiteSpace(strResult))
                            {
                                Helper.ResponseResult objResponseResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Helper.ResponseResult>(strResult);
                                // A code of 1 gives the success message, and any other code gives
                                // the common error message.
                                Msg = objResponseResult.code == 1 ? Helper.Constants.Msg_StatusUpdated : Helper.Constants.Msg_Common_Error;
                                Status = objResponseResult.code;
                                // For delivery users, a successful update is followed by the SMS
                                // request, whose code replaces Status. Example: update code 1 and
                                // SMS code 0 leave Status at 0, so the Error alert shows and Reset
                                // is skipped.
                                if (objResponseResult.code == 1 && Application.Current.Properties[Helper.Constants.App_Prop_UserType].ToString() == Helper.Constants.ModuleNm_DeliverPerson)
                                {
                                    string strSMSResult = objServiceHelper.GetWebServiceJsonResponse(Helper.Constants.Srv_SendDeliveryStatusSMS + Uri.EscapeDataString(ScannedCode.Text.Trim()));
                                    if (!string.IsNullOrWhiteSpace(strSMSResult))
                                    {
                                        Helper.ResponseResult objSMSResponseResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Helper.ResponseResult>(strSMSResult);
                                        Msg = objSMSResponseResult.code == 1 ? Helper.Constants.Msg_StatusUpdated : Helper.Constants.Msg_Common_Error;
                                        Status = objSMSResponseResult.code;
                                    }
                                }
                            }
                            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_DBEntry, Helper.Constants.Log_Type.Info.ToString(), userid);
                        }
                    });
                    // If no response came back, Status stays -1 and Msg stays empty, so an Error
                    // alert with an empty message is shown.
                    if (Status == 1)
                    {
                        await Application.Current.MainPage.DisplayAlert("Success", Msg, "OK");
                        Reset();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", Msg, "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Returns the view to its pre-scan state. Clearing the pad and the Signature bytes stops a
        /// later update from uploading this signature again.
        /// </summary>
        public void Reset()
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                Message.Text = "Scan Barcode";
                ScannedCode.Text = string.Empty;
                BtnStatus.IsVisible = false;
                BtnDeliveredStatus.IsVisible = false;
                BtnReturnedStatus.IsVisible = false;
                Remarks.IsVisible = false;
                BtnSignature.IsVisible = false;
                SignatureView.Clear();
                Signature = null;

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Swaps the barcode area for the signature pad and shows btnProceed. BtnProceed_Clicked
        /// reverses the swap.
        /// </summary>
        private void BtnSignature_Clicked(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                SignatureGrid.IsVisible = true;
                // Gives the pad a fixed height while it is visible. BtnProceed_Clicked sets the
                // height back to 0.
                SignatureGrid.HeightRequest = 500;
                BarcodeGrid.IsVisible = false;
                btnProceed.IsVisible = true;
                BtnSignature.IsVisible = false;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Returns the stream's contents as a byte array and leaves the input open. For a
        /// MemoryStream, ToArray returns the whole buffer whatever the current Position. Other
        /// streams are copied from their current position to the end.
        /// </summary>
        public static byte[] ReadAllBytes(Stream instream)
        {
            if (instream is MemoryStream)
                return ((MemoryStream)instream).ToArray();

            using (var memoryStream = new MemoryStream())
            {
                instream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Requires a non-null signature image, then restores the barcode area, shows the delivered
        /// and returned buttons, and stores the PNG bytes in Signature. A pad that yields an empty
        /// stream still passes here, because BtnStatus_Clicked re-checks the length before sending.
        /// </summary>
        private async void BtnProceed_Clicked(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Entry, Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                Stream signatureImage = await SignatureView.GetImageStreamAsync(SignatureImageFormat.Png, true);
                if (signatureImage == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Please write your signature to proceed", "OK");
                    return;
                }
                else
                {
                    BtnDeliveredStatus.IsVisible = true;
                    BtnReturnedStatus.IsVisible = true;
                    SignatureGrid.IsVisible = false;
                    SignatureGrid.HeightRequest = 0;
                    BarcodeGrid.IsVisible = true;
                    btnProceed.IsVisible = false;
                    BtnSignature.IsVisible = true;
                    // A second image stream is taken from the pad and copied in full into memory
                    // to fill Signature.
                    Stream signature = await SignatureView.GetImageStreamAsync(SignatureImageFormat.Png, true);
                    MemoryStream inMemoryCopy = new MemoryStream();
                    signature.CopyTo(inMemoryCopy);
                    Signature = inMemoryCopy.ToArray();
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Helper.Constants.LogKeyWord_Exit, Helper.Constants.Log_Type.Info.ToString(), userid);
        }
    }
}
