/*
 * Drives the consignment booking page end to end on the headless platform: log in, open the
 * booking tab, fill pickers and entries, add dimension rows, and save from the landing toolbar.
 * Each save's outcome is read from the platform's alert queue and then checked against the stored
 * record and its child rows, both fetched through `ServiceHelper`. A booking is reopened by
 * setting the static `SelectedConsign_Id` before running `EditCommand`. The third test sets stored
 * status codes through the Pickup and Cancel toolbar buttons.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs.Platform;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using ValvoLix.Views;
using Xamarin.Forms;
using Xunit;

namespace ValvoLix.Tests
{
    [Collection("app")]
    public class BookingTests
    {
        public BookingTests(AppFixture fixture) { }

        /// <summary>Logs in and opens a new booking from the landing page's Consignment Booking tab.</summary>
        static ConsignmentBooking OpenBooking(out LandingPage landing)
        {
            // `FreshApp` marks the user as logged out, so this login always starts from a new app.
            landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            tabs.SelectedItem = tabs.Items.First(t => t.HeaderText == "Consignment Booking");
            // The selected tab item's Content is the booking page itself, so the cast yields the
            // page the helpers below operate on.
            return (ConsignmentBooking)((TabViewItem)tabs.SelectedItem).Content;
        }

        static void Pick(ConsignmentBooking page, string picker, string text)
        {
            var control = page.FindByName<Picker>(picker);
            control.SelectedItem = text;
            AirwaybillTests.Leave(control);
        }

        static void Type(ConsignmentBooking page, string entry, string text)
        {
            var control = page.FindByName<RadEntry>(entry);
            // Fails with the entry's name if the field is hidden, before any text is typed into
            // it.
            Assert.True(control.IsVisible, entry);
            control.Text = text;
            AirwaybillTests.Leave(control);
        }

        static void Press(ConsignmentBooking page, string button) => ((IButtonController)page.FindByName<ImageButton>(button)).SendClicked();

        /// <summary>
        /// Empties the alert queue first, so the text returned belongs to this save; if the save
        /// raised no alert, the result is null.
        /// </summary>
        static string SaveAndWaitForAlert(LandingPage landing)
        {
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }
            landing.ToolbarItems.First(t => t.Text == "Save").Command.Execute(null);
            HeadlessPlatform.DoEvents();
            HeadlessPlatform.Alerts.TryDequeue(out string alert);
            return alert;
        }

        static JArray Records() => JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetConsgLstRec));

        [Fact]
        public void BookingWithTwoDimensionRowsIsSavedWithItsChargesAndReopens() => HeadlessPlatform.Run(() =>
        {
            HistoryTests.Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "Earlier booking" });
            var page = OpenBooking(out var landing);
            Pick(page, "Consignors", "Acme Traders");
            Pick(page, "Origin", "Bengaluru");
            Pick(page, "Destination", "New Delhi");
            Pick(page, "ConsoleDirect", "Direct");
            Pick(page, "CarrierName", "Sky Cargo");
            Pick(page, "CarrierNo", "SC101");
            Type(page, "Consigneenm", "Ravi Kumar");
            Type(page, "ContactNo", "9876501234");
            page.FindByName<Editor>("Consigneeadd").Text = "12 MG Road";
            Type(page, "Natureofgoods", "Books");
            Pick(page, "Modeoftransport", "Airways");
            Pick(page, "Modeofpayment", "Credit");
            Pick(page, "Natureofpackages", "Carton");
            Type(page, "NoOfPieces", "5");
            Type(page, "ActualWt", "20");
            Press(page, "AddVol");
            Press(page, "AddVol");
            // The grid's ItemsSource is the live row collection, so the assignments below edit the
            // rows the view model holds.
            var rows = (ObservableCollection<VolumetricGridSelection>)page.FindByName<RadDataGrid>("grdData").ItemsSource;
            (rows[0].PackageType, rows[0].Length, rows[0].Width, rows[0].Height, rows[0].NoofPieces) = ("Carton", 50, 40, 30, 2);
            (rows[1].PackageType, rows[1].Length, rows[1].Width, rows[1].Height, rows[1].NoofPieces) = ("Bag", 60, 50, 40, 3);
            Press(page, "UpdateVol");

            var vm = (ConsignmentBookingViewModel)page.BindingContext;
            // The expected consignor number is not the one typed into ContactNo, so the typed
            // entry does not supply this field.
            Assert.Equal("9876543210", vm.consignor_contact_no);
            // The chargeable weight is expected to be 80 even though the actual weight typed was
            // 20.
            Assert.Equal("80", vm.chargable_weight);
            Assert.Equal("80", vm.total_weight);
            Assert.Equal(55m, vm.basic_rate);
            // The expected figures are consistent with each other: 80 × 55 = 4400, the
            // basic_amount checked on reopen, and 4400 × 1.18 = 5192.
            Assert.Equal(5192m, vm.total_amount);

            string alert = SaveAndWaitForAlert(landing);
            // The alert reads "Success: <number> <message>", so the second space-separated word is
            // the new consignment number.
            string number = alert.Split(' ')[1];
            Assert.Equal("Success: " + number + " " + Constants.Msg_Saved_Success, alert);
            // After a successful save the form is cleared: text fields become empty strings and
            // the amounts become null.
            Assert.Equal(("", "", "", null, null), (vm.consignee_name, vm.no_of_pieces, vm.carriernumber, vm.basic_rate, vm.total_amount));
            var record = (JObject)Records().First(r => (string)r["consignment_number"] == number);
            long id = (long)record["consignment_id"];
            var stored = ScanTests.Stored(id);
            Assert.Equal("Ravi Kumar", (string)stored["consignee_name"]);
            Assert.Equal("SC101", (string)stored["carriernumber"]);
            Assert.Equal(5192m, (decimal)stored["total_amount"]);
            // Expects two child rows, one for each dimension row added.
            Assert.Equal(2, JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetConsignmentRecChildDetails + id)).Count);

            // `EditCommand` opens whichever record this static id names, so the id must be set
            // first.
            ConsignmentBookingViewModel.SelectedConsign_Id = id;
            landing.EditCommand.Execute(null);
            HeadlessPlatform.DoEvents();
            // Tab index 1 is Consignment Booking for this user.
            var reopened = (ConsignmentBookingViewModel)landing.FindByName<RadTabView>("tabView").Items[1].Content.BindingContext;
            Assert.Equal(number, reopened.consignment_number);
            Assert.Equal("Ravi Kumar", reopened.consignee_name);
            Assert.Equal("New Delhi", reopened.destinationdesc);
            Assert.Equal(("80", "80", 4400m, 5192m), (reopened.chargable_weight, reopened.total_weight, reopened.basic_amount, reopened.total_amount));
            Assert.Equal(new[] { "Carton", "Bag" }, reopened.GridSource.Select(r => r.PackageType));
        });

        [Fact]
        public void MissingFieldOrUnmatchedPiecesShowThePageMessageAndSaveNothing() => HeadlessPlatform.Run(() =>
        {
            var page = OpenBooking(out var landing);
            // The record count taken here lets the end of the test prove that none of the failed
            // saves stored anything.
            int before = Records().Count;
            Type(page, "NoOfPieces", "4");
            Press(page, "AddVol");
            ((ObservableCollection<VolumetricGridSelection>)page.FindByName<RadDataGrid>("grdData").ItemsSource)[0].NoofPieces = 3;
            // With 4 pieces typed and one row of 3, the pieces check fails first.
            Assert.Equal("Error: " + Constants.Msg_NoofPiecesValidation, SaveAndWaitForAlert(landing));

            ((ConsignmentBookingViewModel)page.BindingContext).GridSource[0].NoofPieces = 4;
            // Once the pieces match, the next failure is the mobile number, and after that the
            // remaining mandatory fields.
            Assert.Equal("Error: " + Constants.Msg_ValidMobileNo, SaveAndWaitForAlert(landing));
            Type(page, "ContactNo", "9876501234");
            Assert.Equal("Error: " + Constants.Msg_AllMandatory, SaveAndWaitForAlert(landing));
            Assert.Equal(before, Records().Count);
        });

        [Fact]
        public void PickupAndCancelOfAnOpenedBookingChangeItsStoredStatus() => HeadlessPlatform.Run(() =>
        {
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "pickup1");
            // Pairs each toolbar button with the status code it is expected to store.
            foreach (var (button, code) in new[] { ("Pickup", "PU"), ("Cancel", "BC") })
            {
                // `saved.code` is the new record's id; it is used both to open the record and to
                // read it back.
                var saved = new ServiceHelper().SaveData(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = button, ["status"] = Constants.NewBookingStatus, ["createby"] = 302 }.ToString());
                ConsignmentBookingViewModel.SelectedConsign_Id = saved.code;
                landing.EditCommand.Execute(null);
                // Clears old alerts so that earlier tests' messages do not linger in the queue.
                while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }
                landing.ToolbarItems.First(t => t.Text == button).Command.Execute(null);
                HeadlessPlatform.DoEvents();
                var stored = ScanTests.Stored(saved.code);
                Assert.Equal(code, (string)stored["status_code"]);
            }
        });
    }
}
