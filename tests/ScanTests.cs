/*
 * End-to-end tests of scanning and status updates, run headlessly. Each test saves records through
 * ServiceHelper, writes a barcode image and points the scanner at it through an environment
 * variable, then logs in as a role user and drives the Update Status tab's controls. It then
 * checks posted alerts and re-reads the stored record from the service. HeadlessPlatform.DoEvents
 * lets queued UI work and alerts settle, and the Alerts queue is drained before scanning so that
 * checks see only new alerts. The barcode must be shown before the tab opens, because opening the
 * tab starts a scan straight away.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using SignaturePad.Forms;
using Stubs.Platform;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using ValvoLix.Views;
using Xamarin.Forms;
using Xunit;

namespace ValvoLix.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share AppFixture and never run in parallel. That matters here
    /// because the scanner's environment variable and the alert queue are process-wide.
    /// </summary>
    [Collection("app")]
    public class ScanTests
    {
        /// <summary>
        /// The fixture is taken only so xUnit builds it; nothing is stored.
        /// </summary>
        public ScanTests(AppFixture fixture) { }

        /// <summary>
        /// Saves a consignment created by user 301. Tests use the result's code as the record id
        /// for Stored and its responsetxt as the number that the barcode encodes.
        /// </summary>
        static ResponseResult SaveConsignment(string consignee) =>
            new ServiceHelper().SaveData(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = consignee, ["createby"] = 301 }.ToString());

        /// <summary>
        /// Appends the id to the details endpoint and parses the reply; tests read status_code,
        /// history, has_signature and consignee_name from it.
        /// </summary>
        internal static JObject Stored(long id) =>
            JObject.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetConsgRecDetails + id));

        /// <summary>Puts the number's barcode, drawn by the app's system helper, in front of the scanner.</summary>
        static void ShowBarcode(string number)
        {
            // Naming the file after the number gives each scanned number its own image.
            string file = Path.Combine(Path.GetTempPath(), "scan-" + number + ".bmp");
            using (var image = DependencyService.Get<ISystemHelper>().GanerateBarcodetoImageStream(number))
            using (var fs = File.Create(file)) image.CopyTo(fs);
            // The scanner decodes whatever image this variable names, and the value stays set
            // until it is changed, so later scans read the same file unless it is reset.
            Environment.SetEnvironmentVariable(ZXing.Mobile.MobileBarcodeScanner.ImageEnvironmentVariable, file);
        }

        /// <summary>Logs in and opens the Update Status tab, which scans at once.</summary>
        static ScanAndUpdateStatus OpenScan(string user, out LandingPage landing)
        {
            landing = LoginTests.LogIn(LoginTests.FreshApp(), user);
            var tabs = landing.FindByName<RadTabView>("tabView");
            // First throws if no tab has this header, so a renamed tab fails the test here.
            var tab = tabs.Items.First(t => t.HeaderText == "Update Status");
            tabs.SelectedItem = tab;
            return (ScanAndUpdateStatus)tab.Content;
        }

        static bool AlertShown(string alert)
        {
            // Pending alerts are pumped first; Contains then searches the whole queue, not just
            // the newest alert.
            HeadlessPlatform.DoEvents();
            return HeadlessPlatform.Alerts.Contains(alert);
        }

        /// <summary>
        /// Remarks may be null, which leaves the entry untouched.
        /// </summary>
        static void SignAndPress(ScanAndUpdateStatus scan, string remarks, string button)
        {
            scan.FindByName<RadEntry>("Remarks").Text = remarks;
            scan.FindByName<Button>("BtnSignature").SendClicked();
            // Draws a three-point stroke so that the pad is not empty when proceed is pressed.
            scan.FindByName<SignaturePadView>("SignatureView").AddStroke(new Point(5, 5), new Point(60, 30), new Point(90, 10));
            scan.FindByName<Button>("btnProceed").SendClicked();
            // Lets the proceed click finish before the status button is pressed.
            HeadlessPlatform.DoEvents();
            scan.FindByName<Button>(button).SendClicked();
        }

        [Fact]
        public void DeliverPersonScansTwoConsignmentsAndTheirSignedStatusesAreStored() => HeadlessPlatform.Run(() =>
        {
            var first = SaveConsignment("Scan One");
            var second = SaveConsignment("Scan Two");
            // Clears alerts from the saves so only scan-related alerts remain.
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }

            ShowBarcode(first.responsetxt);
            var scan = OpenScan("deliver1", out var landing);
            HeadlessPlatform.DoEvents();
            Assert.Equal(Constants.Msg_BarcodeSuccess, scan.FindByName<Label>("Message").Text);
            SignAndPress(scan, "left at door", "BtnDeliveredStatus");
            Assert.True(AlertShown("Success: " + Constants.Msg_StatusUpdated));
            HeadlessPlatform.DoEvents();

            // Draining again stops the check below from matching the first delivery's success
            // alert.
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }
            ShowBarcode(second.responsetxt);
            // Scans again from the toolbar on the same page, so the same scan instance is reused
            // for the second consignment.
            landing.ToolbarItems.First(t => t.Text == "Scan").Command.Execute(null);
            HeadlessPlatform.DoEvents();
            SignAndPress(scan, "nobody home", "BtnReturnedStatus");
            Assert.True(AlertShown("Success: " + Constants.Msg_StatusUpdated));

            // The first consignment must be delivered (DEL), with its remarks in the last history
            // entry and a signature flag; the second must be returned (RTD).
            var delivered = Stored(first.code);
            Assert.Equal("DEL", (string)delivered["status_code"]);
            Assert.Equal("left at door", (string)delivered["history"].Last["remarks"]);
            Assert.True((bool)delivered["has_signature"]);
            Assert.Equal("RTD", (string)Stored(second.code)["status_code"]);
        });

        /// <summary>Saves a consignment and scans it on the delivery person's Update Status tab.</summary>
        static ScanAndUpdateStatus ScanNew(string consignee, out ResponseResult saved)
        {
            saved = SaveConsignment(consignee);
            // Clears the save's alerts before scanning, as in the two-consignment test.
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }
            ShowBarcode(saved.responsetxt);
            var scan = OpenScan("deliver1", out _);
            HeadlessPlatform.DoEvents();
            return scan;
        }

        [Fact]
        public void RemarksWithAnAmpersandAreStoredWhole() => HeadlessPlatform.Run(() =>
        {
            var scan = ScanNew("Scan Ampersand", out var saved);
            SignAndPress(scan, "paid & signed", "BtnDeliveredStatus");
            Assert.True(AlertShown("Success: " + Constants.Msg_StatusUpdated));
            // The stored remark must keep the ampersand and the text after it.
            Assert.Equal("paid & signed", (string)Stored(saved.code)["history"].Last["remarks"]);
        });

        [Fact]
        public void UntouchedRemarksStillUpdateTheStatus() => HeadlessPlatform.Run(() =>
        {
            var scan = ScanNew("Scan No Remarks", out var saved);
            // A null remark must not block the update.
            SignAndPress(scan, null, "BtnDeliveredStatus");
            Assert.True(AlertShown("Success: " + Constants.Msg_StatusUpdated));
            Assert.Equal("DEL", (string)Stored(saved.code)["status_code"]);
        });

        [Fact]
        public void StatusWithAnEmptySignaturePadIsRefused() => HeadlessPlatform.Run(() =>
        {
            var scan = ScanNew("Scan Unsigned", out var saved);
            scan.FindByName<RadEntry>("Remarks").Text = "signed later";
            scan.FindByName<Button>("BtnSignature").SendClicked();
            // A stroke is drawn so proceed is accepted, and then the pad is cleared before the
            // status button is pressed.
            scan.FindByName<SignaturePadView>("SignatureView").AddStroke(new Point(5, 5), new Point(60, 30));
            scan.FindByName<Button>("btnProceed").SendClicked();
            HeadlessPlatform.DoEvents();
            scan.FindByName<SignaturePadView>("SignatureView").Clear();
            scan.FindByName<Button>("BtnDeliveredStatus").SendClicked();
            Assert.True(AlertShown("Error: Please write your signature to proceed"));
            // After the refusal, neither a DEL status nor a signature may have been stored.
            Assert.NotEqual("DEL", (string)Stored(saved.code)["status_code"]);
            Assert.False((bool)Stored(saved.code)["has_signature"]);
        });

        [Fact]
        public void AccentedTextIsSavedAsTyped() => HeadlessPlatform.Run(() =>
        {
            // Round-trips non-ASCII characters through save and fetch.
            Assert.Equal("Zoë Müller", (string)Stored(SaveConsignment("Zoë Müller").code)["consignee_name"]);
        });

        [Fact]
        public void ConnectingPersonScanOfAnAirwayBillDepartsItsConsignment() => HeadlessPlatform.Run(() =>
        {
            var consignment = SaveConsignment("Scan Departs");
            var service = new ServiceHelper();
            // Builds the chain consignment to manifest to air waybill; the manifest's code goes in
            // as ManifestNumberId and its responsetxt as manifest_number.
            var manifest = service.SaveData(Constants.Srv_SaveManifest, new JObject { ["createby"] = 301 }.ToString());
            service.SaveData(Constants.Srv_SaveManifestChild, new JArray(new JObject { ["ManifestNumberId"] = manifest.code, ["ConsignmentNumber"] = consignment.responsetxt }).ToString());
            // Ticks modulo 1000000 gives up to six digits, so ticks ending in 123456 give
            // "SCAN123456", which varies from run to run.
            string awbNo = "SCAN" + DateTime.UtcNow.Ticks % 1000000;
            var awb = service.SaveData(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = awbNo, ["createby"] = 301 }.ToString());
            service.SaveData(Constants.Srv_SaveAWBChild, new JArray(new JObject { ["awb_id"] = awb.code, ["manifest_number"] = manifest.responsetxt }).ToString());
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }

            ShowBarcode(awbNo);
            var scan = OpenScan("connect1", out _);
            HeadlessPlatform.DoEvents();
            scan.FindByName<RadEntry>("Remarks").Text = "on flight";
            // The connecting person presses BtnStatus with no signature step.
            scan.FindByName<Button>("BtnStatus").SendClicked();

            Assert.True(AlertShown("Success: " + Constants.Msg_StatusUpdated));
            // Scanning the air waybill must set its linked consignment to DP.
            Assert.Equal("DP", (string)Stored(consignment.code)["status_code"]);
        });

        [Fact]
        public void UnknownNumberIsRefusedWithThePageMessage() => HeadlessPlatform.Run(() =>
        {
            // This number was never saved, so the lookup fails.
            ShowBarcode("CN999999");
            var scan = OpenScan("deliver1", out _);
            HeadlessPlatform.DoEvents();
            Assert.Equal(Constants.Msg_BarcodeConsignmentFailed, scan.FindByName<Label>("Message").Text);
            // After a failed lookup the signature button stays hidden.
            Assert.False(scan.FindByName<Button>("BtnSignature").IsVisible);
        });

        [Fact]
        public void CancelledScanLeavesThePageAsItWas() => HeadlessPlatform.Run(() =>
        {
            // With no image to decode, the scan acts as cancelled and the page keeps its initial
            // state.
            Environment.SetEnvironmentVariable(ZXing.Mobile.MobileBarcodeScanner.ImageEnvironmentVariable, null);
            var scan = OpenScan("receive1", out _);
            Assert.Equal("Scan Barcode", scan.FindByName<Label>("Message").Text);
            Assert.True(string.IsNullOrEmpty(scan.FindByName<Label>("ScannedCode").Text));
            Assert.False(scan.FindByName<Button>("BtnStatus").IsVisible);
        });

        [Fact]
        public void GeneratePdfWritesTheConsignmentPdfAndOpensIt() => HeadlessPlatform.Run(() =>
        {
            var consignment = SaveConsignment("Scan Pdf");
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            // SelectedConsign_Id is static, so it is reset to -1 after EditCommand so that later
            // tests do not inherit it.
            ConsignmentBookingViewModel.SelectedConsign_Id = consignment.code;
            landing.EditCommand.Execute(null);
            ConsignmentBookingViewModel.SelectedConsign_Id = -1;
            string file = Path.Combine(Path.GetTempPath(), consignment.code + ".pdf");
            // Console output is captured to read the PDF path the app prints; finally restores the
            // console even if the command throws.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                landing.ToolbarItems.First(t => t.Text == "Generate PDF").Command.Execute(null);
                HeadlessPlatform.DoEvents();
            }
            finally { Console.SetOut(console); }

            Assert.Contains("PDF: " + file, output.ToString());
            // Latin1 maps every byte to one character, so the binary PDF can be searched as text
            // without decoding errors.
            string pdf = Encoding.Latin1.GetString(File.ReadAllBytes(file));
            Assert.StartsWith("%PDF", pdf);
            // The consignment number must appear in the PDF's bytes.
            Assert.Contains(consignment.responsetxt, pdf);
        });
    }
}
