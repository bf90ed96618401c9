/*
 * Drives the airway bill page end to end on the headless platform. Each test logs in through
 * LoginTests, reaches the bill page inside the landing page's tab view, and fills it as a user
 * would: it sets view-model properties and private pickers and entries, and calls Leave where the
 * page must see a field lose focus. It then checks the view model, the dialog messages and alerts,
 * or the records the web service returns afterwards. Manifests and rival bills are stored
 * beforehand through HistoryTests.Save, and bill numbers carry the current tick count so runs
 * don't collide with earlier records.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Telerik.XamarinForms.Primitives;
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using ValvoLix.Views;
using Xamarin.Forms;
using Stubs.Platform;
using Xunit;

namespace ValvoLix.Tests
{
    /// <summary>
    /// Tests in the xUnit collection "app" share one AppFixture and never run in parallel with each
    /// other, which matters because they share app and platform state such as the dialog and alert
    /// queues.
    /// </summary>
    [Collection("app")]
    public class AirwaybillTests
    {
        /// <summary>
        /// The fixture is taken only so xUnit creates and shares it; the tests never use it.
        /// </summary>
        public AirwaybillTests(AppFixture fixture) { }

        /// <summary>
        /// IsFocused is read-only to callers, so it can only be set through its
        /// BindablePropertyKey, a static field on VisualElement that is fetched here by reflection
        /// once per test class.
        /// </summary>
        static readonly BindablePropertyKey focusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        /// <summary>The user leaves a field, as the platform reports it.</summary>
        internal static void Leave(VisualElement field)
        {
            // Setting true first makes the following false a real change, so the Unfocused
            // reaction fires even for a field that never had focus; setting false on an unfocused
            // field would change nothing.
            field.SetValue(focusedKey, true);
            field.SetValue(focusedKey, false);
        }

        /// <summary>A control the page keeps in a private field (named in XAML or built in code).</summary>
        internal static T Field<T>(object page, string name) => (T)page.GetType()
            .GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

        /// <summary>
        /// Stores a manifest directly through the service and returns what HistoryTests.Save gives
        /// back. The tests later pick that value in pckManifest and compare it with the bill's
        /// stored manifest_number.
        /// </summary>
        static string NewManifest(int pieces, string weight) =>
            HistoryTests.Save(Constants.Srv_SaveManifest, new JObject { ["origin"] = 1, ["destination"] = 2, ["no_of_pieces"] = pieces, ["weight"] = weight, ["createby"] = 301 });

        /// <summary>
        /// Starts a fresh app, logs in as connect1 and runs CreateNewAWBCommand. The tests assume
        /// the sixth tab (index 5) then holds the bill page.
        /// </summary>
        static (LandingPage, Airwaybill) OpenNewAwb()
        {
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            landing.CreateNewAWBCommand.Execute(null);
            var page = (Airwaybill)landing.FindByName<RadTabView>("tabView").Items[5].Content;
            return (landing, page);
        }

        /// <summary>Fills a bill on Sky Cargo SC101 (Bengaluru to New Delhi) as a user would.</summary>
        static AirwaybillViewModel Fill(Airwaybill page, string awbNo, string type = "Direct", string actual = "120", string chargeable = "150")
        {
            // The order of steps is deliberate. The discount test shows that a new carrier_name
            // empties carrier_number, so the name is set before the SC101 number is picked. Leave
            // runs after the bill number, carrier number, agent and chargeable weight, so the page
            // reacts to each one.
            var vm = (AirwaybillViewModel)page.BindingContext;
            Field<Picker>(page, "ConsoleDirect").SelectedItem = type;
            vm.mode_of_transportdesc = "Airways";
            vm.airwaybill_no = awbNo;
            Leave(Field<Telerik.XamarinForms.Input.RadEntry>(page, "AirwayBillNo"));
            vm.carrier_name = "Sky Cargo";
            Field<Picker>(page, "CarrierNo").SelectedItem = "SC101";
            Leave(Field<Picker>(page, "CarrierNo"));
            Field<Picker>(page, "AgentName").SelectedItem = "Swift Forwarders";
            Leave(Field<Picker>(page, "AgentName"));
            vm.shipper_name = "Shipper " + awbNo;
            vm.shipper_address = "1 Dock Street";
            vm.no_of_pieces = "7";
            vm.actual_weight = actual;
            vm.chargeable_weight = chargeable;
            Leave(Field<Telerik.XamarinForms.Input.RadEntry>(page, "Chargeableweight"));
            return vm;
        }

        [Fact]
        public void AwbOverTwoManifestsIsSavedWithChargesAndReopens() => HeadlessPlatform.Run(() =>
        {
            string m1 = NewManifest(3, "50"), m2 = NewManifest(4, "70");
            // Ticks makes the number unique on each run, since saved bills stay in the service
            // between runs.
            string awbNo = "AWB" + DateTime.UtcNow.Ticks;
            var (landing, page) = OpenNewAwb();
            var vm = Fill(page, awbNo);

            // Origin, rate and total are expected to be filled in by the page from the chosen
            // carrier and weights. The test never sets them.
            Assert.Equal("Bengaluru", vm.origindesc);
            Assert.Equal(50m, vm.rate);
            Assert.Equal("9469.5", vm.total_charge);
            foreach (var m in new[] { m1, m2 })
            {
                Field<Picker>(page, "pckManifest").SelectedItem = m;
                vm.AddManifestCommand.Execute(null);
            }
            // One grid row is expected per added manifest, in the order added, carrying that
            // manifest's piece count.
            Assert.Equal(new int?[] { 3, 4 }, vm.GridSource.Select(g => g.no_of_pieces));

            // Saves through the landing page's toolbar, as a user would. DoEvents lets queued UI
            // work finish before the asserts. After the save the first tab is expected to be
            // selected again.
            landing.ToolbarItems.First(t => t.Text == "Save").Command.Execute(null);
            HeadlessPlatform.DoEvents();
            var tabs = landing.FindByName<RadTabView>("tabView");
            Assert.Same(tabs.Items[0], tabs.SelectedItem);
            // The new bill's id is found by matching its number against the Text of the list
            // entries.
            long id = (long)JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetAllAirwayBillNoList))
                .First(a => (string)a["Text"] == awbNo)["Value"];
            var stored = JObject.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetSelectedAWBRecDetails + id));
            Assert.Equal(awbNo, (string)stored["airwaybill_no"]);
            // The stored record keeps codes rather than display text: "D" for Direct, and 1 for
            // both the agent and the transport mode.
            Assert.Equal("D", (string)stored["typecd"]);
            Assert.Equal("9469.5", (string)stored["total_charge"]);
            Assert.Equal("SC101", (string)stored["carrier_number"]);
            Assert.Equal(1, (int)stored["agent_name"]);
            Assert.Equal(1, (int)stored["mode_of_transport"]);
            Assert.Equal("7500", (string)stored["basic_amount"]);
            Assert.Equal(m1 + "," + m2, (string)stored["manifest_number"]);

            // Selected_Id is static. EditCommand is expected to reopen the bill with that id in
            // the same tab, with pickers and manifest rows restored.
            AirwaybillViewModel.Selected_Id = id;
            landing.EditCommand.Execute(null);
            var reopened = (Airwaybill)tabs.Items[5].Content;
            var rvm = (AirwaybillViewModel)reopened.BindingContext;
            Assert.Equal(awbNo, rvm.airwaybill_no);
            Assert.Equal("Direct", Field<Picker>(reopened, "ConsoleDirect").SelectedItem);
            Assert.Equal("SC101", rvm.carrier_number);
            Assert.Equal("Swift Forwarders", rvm.agent_namedesc);
            Assert.Equal("Airways", rvm.mode_of_transportdesc);
            Assert.Equal("9469.5", rvm.total_charge);
            Assert.Equal(new[] { m1, m2 }, rvm.GridSource.Select(g => g.manifest_number));
        });
    
        [Fact]
        public void TakenAwbNumberIsRefusedAndNotSaved() => HeadlessPlatform.Run(() =>
        {
            // A bill with this number is stored first, so the page's own bill is a duplicate from
            // the start.
            string awbNo = "TAKEN" + DateTime.UtcNow.Ticks;
            HistoryTests.Save(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = awbNo, ["shipper_name"] = "First owner" });
            var (_, page) = OpenNewAwb();
            var vm = Fill(page, awbNo);
            // Leaving the number field is expected to report the clash with a message that
            // includes the number.
            Assert.Contains(Acr.UserDialogs.UserDialogs.Messages, m => m.Message == Constants.Msg_Airway_No + awbNo);

            vm.SaveCommand.Execute(null);
            HeadlessPlatform.DoEvents();
            // The save is refused with the bare message. Only the first owner's record exists
            // afterwards, so Single would throw if a second record had been stored.
            Assert.Equal(Constants.Msg_Airway_No, Acr.UserDialogs.UserDialogs.Messages.Last().Message);
            var stored = JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetAWBLstRec)).Where(a => (string)a["airwaybill_no"] == awbNo);
            Assert.Equal("First owner", (string)stored.Single()["shipper_name"]);
        });

        [Fact]
        public void ConsoleBillTakesAgentTariffAndHidesOtherCharges() => HeadlessPlatform.Run(() =>
        {
            var (_, page) = OpenNewAwb();
            // A Console bill with both weights at 10. The other-charges row is expected to be
            // hidden and the agent's tariff used.
            var vm = Fill(page, "CON" + DateTime.UtcNow.Ticks, "Console", "10", "10");
            Assert.False(Field<StackLayout>(page, "stkrowothercharges").IsVisible);
            Assert.Equal(42.5m, vm.rate);
            Assert.Equal("900", vm.airway_charge);
            Assert.Equal("425", vm.basic_amount);
            Assert.Equal("20121.50", vm.total_charge);

            // Blanking the actual weight and leaving that field is expected to reset basic_amount
            // to "0" and empty the total.
            vm.actual_weight = "";
            Leave(Field<Telerik.XamarinForms.Input.RadEntry>(page, "Weight"));
            Assert.Equal(("0", ""), (vm.basic_amount, vm.total_charge));
        });

        [Fact]
        public void DiscountLowersTheDirectTotalAndAnotherCarrierClearsTheNumber() => HeadlessPlatform.Run(() =>
        {
            var (_, page) = OpenNewAwb();
            var vm = Fill(page, "DIS" + DateTime.UtcNow.Ticks);
            vm.discount = "25";
            // The test assumes the discount entry is the second child of its row.
            Leave(Field<StackLayout>(page, "stkrowdiscount").Children[1]);
            Assert.Equal("9440", vm.total_charge);

            // Changing only the carrier name is expected to empty the carrier number picked in
            // Fill.
            vm.carrier_name = "Blue Wings";
            Assert.Equal("", vm.carrier_number);
        });

        [Fact]
        public void NumberTakenBeforeTheSaveIsReportedAsAnError() => HeadlessPlatform.Run(() =>
        {
            string m = NewManifest(2, "30"), awbNo = "LATE" + DateTime.UtcNow.Ticks;
            var (_, page) = OpenNewAwb();
            var vm = Fill(page, awbNo);
            Field<Picker>(page, "pckManifest").SelectedItem = m;
            vm.AddManifestCommand.Execute(null);
            // The number is taken after Fill's check has passed, so only the save itself can run
            // into the clash.
            HistoryTests.Save(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = awbNo });
            // Alerts left over from setup are drained, so the next alert dequeued is the one
            // raised by the save.
            while (HeadlessPlatform.Alerts.TryDequeue(out _)) { }

            vm.SaveCommand.Execute(null);
            HeadlessPlatform.DoEvents();
            HeadlessPlatform.Alerts.TryDequeue(out string alert);
            Assert.Equal(Constants.Msg_Heading_Error + ": " + Constants.Msg_Common_Error, alert);
        });
    
        [Fact]
        public void ReceivingStaffGetAReadOnlyBillWithReceivedDate() => HeadlessPlatform.Run(() =>
        {
            // receive1 gets a different landing page. The bill page there is expected in the
            // second tab, and it is selected the way a tap would do it.
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "receive1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            tabs.SelectedItem = tabs.Items[1];
            var page = (Airwaybill)tabs.Items[1].Content;
            Assert.False(((AirwaybillViewModel)page.BindingContext).IsEditable);
            Assert.True(Field<Telerik.XamarinForms.Input.RadEntry>(page, "ArrivalDt").IsVisible);
            Assert.False(Field<Telerik.XamarinForms.Input.RadEntry>(page, "BillDt").IsVisible);
            // Row26 is expected to be collapsed to zero height for receiving staff.
            Assert.Equal(0, Field<RowDefinition>(page, "Row26").Height.Value);
            // Receiving staff are expected to be able to log out but not to save.
            Assert.Contains(landing.ToolbarItems, t => t.Text == "Logout");
            Assert.DoesNotContain(landing.ToolbarItems, t => t.Text == "Save");
        });
    }
}
