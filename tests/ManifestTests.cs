/*
 * Tests manifest booking and offload for a connecting user. Consignments, manifests, airway bills
 * and their links are saved directly through `ServiceHelper`, and then the manifest (tab 2) and
 * offload (tab 4) view models are driven through their commands. The stored records are read back
 * to confirm the results. Alerts are read by position, counting the queue before the action,
 * rather than by draining the queue.
 */
using System.Linq;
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
    [Collection("app")]
    public class ManifestTests
    {
        public ManifestTests(AppFixture fixture) { }

        /// <summary>
        /// Saves a consignment with fixed consignor, origin and destination ids and the given
        /// pieces and weight, and returns its number.
        /// </summary>
        static string Consignment(string consignee, int pieces, string weight) =>
            HistoryTests.Save(Constants.Srv_SaveConsg, new JObject
            {
                ["consignee_name"] = consignee, ["consignor_id"] = 1, ["origin"] = 2, ["destination"] = 3,
                ["no_of_pieces"] = pieces, ["total_weight"] = weight, ["createby"] = 301
            });

        /// <summary>
        /// `before` is the queue length taken before the action, so the element at that index is
        /// the first new alert; it is null if none was raised.
        /// </summary>
        static string Alert(int before)
        {
            HeadlessPlatform.DoEvents();
            return HeadlessPlatform.Alerts.ElementAtOrDefault(before);
        }

        /// <summary>The page's picker with the given ClassId, as the user sees it.</summary>
        static Picker Picker(Element element, string classId) => element is Picker p && p.ClassId == classId ? p
            : ((IElementController)element).LogicalChildren.Select(c => Picker(c, classId)).FirstOrDefault(c => c != null);

        /// <summary>
        /// Tab 4 is Offload in the connecting user's tab list.
        /// </summary>
        static OffLoadViewModel OpenOffload(RadTabView tabs)
        {
            tabs.SelectedItem = tabs.Items[4];
            return (OffLoadViewModel)((OffLoad)tabs.Items[4].Content).BindingContext;
        }

        /// <summary>Puts the manifest on a new airway bill, numbered "AWB" and the manifest number.</summary>
        static string OnBill(string manifestNo)
        {
            var service = new ServiceHelper();
            var awb = service.SaveData(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = "AWB" + manifestNo }.ToString());
            // Links the bill to the manifest by the bill's id (`awb.code`) and the manifest
            // number.
            service.SaveData(Constants.Srv_SaveAWBChild, new JArray(new JObject { ["awb_id"] = awb.code, ["manifest_number"] = manifestNo }).ToString());
            return "AWB" + manifestNo;
        }

        /// <summary>
        /// Opens a new manifest in tab 2 and fills the three header fields these tests need.
        /// </summary>
        static ManifestViewModel NewManifest(LandingPage landing, RadTabView tabs)
        {
            landing.CreateNewManifestCommand.Execute(null);
            var vm = (ManifestViewModel)tabs.Items[2].Content.BindingContext;
            vm.origindesc = "New Delhi";
            vm.destinationdesc = "Mumbai";
            vm.mode_of_transportdesc = "Road";
            return vm;
        }

        [Fact]
        public void ManifestOverTwoConsignmentsIsSavedAndReopened() => HeadlessPlatform.Run(() =>
        {
            string first = Consignment("Manifest One", 3, "1.5");
            string second = Consignment("Manifest Two", 2, "2.25");
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var vm = NewManifest(landing, tabs);
            // Newly saved consignments must be offered for linking.
            Assert.Contains(first, vm.ConsignmentList);
            Assert.Contains(second, vm.ConsignmentList);
            foreach (var no in new[] { first, second })
            {
                vm.consignment_no = no;
                vm.AddConsignmentCommand.Execute(null);
            }
            Assert.Equal(new[] { first, second }, vm.GridSource.Select(r => r.ConsignmentNumber));
            // The totals are sums over the linked rows: 3 + 2 = 5 pieces and 1.5 + 2.25 = 3.75
            // weight.
            Assert.Equal("5", vm.no_of_pieces);
            Assert.Equal("3.75", vm.weight);
            // Putting a fresh consignment number in the remarks makes them unique, so `Single`
            // finds exactly this manifest.
            string remarks = "two consignments " + first;
            vm.remarks = remarks;

            int before = HeadlessPlatform.Alerts.Count;
            vm.SaveCommand.Execute(null);
            Assert.Equal("Success: " + Constants.Msg_Saved_Success, Alert(before));

            var stored = JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse("GetManifestRecords"))
                .Single(m => (string)m["remarks"] == remarks);
            Assert.Equal("5", (string)stored["no_of_pieces"]);
            // The bill is attached after the first save so the resave below can be shown to keep
            // it.
            string bill = OnBill((string)stored["manifest_number"]);
            ManifestViewModel.Selected_Id = (long)stored["manifest_id"];
            // A ManifestViewModel built while `Selected_Id` is set is expected to carry the stored
            // mode of transport.
            Assert.Equal((int)stored["mode_of_transport"], new ManifestViewModel().mode_of_transport);
            ManifestViewModel.Selected_Id = (long)stored["manifest_id"];
            landing.EditCommand.Execute(null);
            var reopened = (ManifestViewModel)((Manifest)tabs.Items[2].Content).BindingContext;
            Assert.Equal((string)stored["manifest_number"], reopened.manifest_number);
            Assert.Equal(new[] { first, second }, reopened.GridSource.Select(r => r.ConsignmentNumber));
            Assert.Equal("5", reopened.no_of_pieces);
            Assert.Equal("3.75", reopened.weight);
            Assert.Equal("Road", reopened.mode_of_transportdesc);
            // Finds each picker by its ClassId and checks that it shows the reopened values.
            Assert.Equal(new object[] { "New Delhi", "Mumbai", "Road" }, new[] { "Origin", "Destination", "Modeoftransport" }.Select(c => Picker(tabs.Items[2].Content, c).SelectedItem));

            before = HeadlessPlatform.Alerts.Count;
            reopened.SaveCommand.Execute(null);
            Assert.Equal("Success: " + Constants.Msg_Saved_Success, Alert(before));
            stored = JObject.Parse(new ServiceHelper().GetWebServiceJsonResponse(Constants.Srv_GetManifestRecDetails + stored["manifest_id"]));
            Assert.Equal(new[] { "New Delhi", "Mumbai", "Road" }, new[] { "origindesc", "destinationdesc", "mode_of_transportdesc" }.Select(k => (string)stored[k]));
            // The airway bill linked outside the page must still be on the manifest after the
            // reopened manifest is saved.
            Assert.Equal(bill, (string)stored["airwaybill_no"]);
        });

        [Fact]
        public void SavingWithoutConsignmentShowsTheLinkMessage() => HeadlessPlatform.Run(() =>
        {
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var vm = NewManifest(landing, landing.FindByName<RadTabView>("tabView"));
            // Pieces and weight are filled, but no consignment is linked, so the consignment
            // message is expected.
            vm.no_of_pieces = "1";
            vm.weight = "1";
            int before = HeadlessPlatform.Alerts.Count;
            vm.SaveCommand.Execute(null);
            Assert.Equal(Constants.Msg_Heading_Error + ": " + Constants.Msg_ConsMandatory, Alert(before));
        });

        [Fact]
        public void OffloadOfAConsignmentIsStored() => HeadlessPlatform.Run(() =>
        {
            string no = Consignment("Offload One", 1, "4");
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var vm = NewManifest(landing, tabs);
            vm.consignment_no = no;
            vm.AddConsignmentCommand.Execute(null);
            int before = HeadlessPlatform.Alerts.Count;
            vm.SaveCommand.Execute(null);
            // Pumps events so the save finishes; the alert text is not checked here.
            Alert(before);

            var offload = OpenOffload(tabs);
            // Once the consignment is on a saved manifest, it must appear in the offload choices.
            Assert.Contains(no, offload.CnsigNoList);
            offload.consignment_no = no;
            // Choosing the consignment fills in its manifest number.
            Assert.StartsWith("MF", offload.manifest_number);
            offload.remarks = "damaged";
            before = HeadlessPlatform.Alerts.Count;
            offload.SaveCommand.Execute(null);
            Assert.Equal("Success: " + Constants.Msg_Saved_Success, Alert(before));
            var stored = JArray.Parse(new ServiceHelper().GetWebServiceJsonResponse("GetConsignmentRecords"))
                .Single(c => (string)c["consignment_number"] == no);
            Assert.Equal("damaged", (string)stored["offload_remarks"]);
            // The offload must store both the remarks and the OFF status on the consignment.
            Assert.Equal("OFF", (string)stored["status_code"]);
        });

        [Fact]
        public void OffloadWithoutNumbersOrRemarksShowsTheMandatoryMessage() => HeadlessPlatform.Run(() =>
        {
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var offload = OpenOffload(tabs);
            int before = HeadlessPlatform.Alerts.Count;
            // Saving with nothing chosen gives the all-mandatory message.
            offload.SaveCommand.Execute(null);
            Assert.Equal(Constants.Msg_Heading_Error + ": " + Constants.Msg_AllMandatory, Alert(before));
        });

        [Fact]
        public void OffloadOfAManifestOnABillWithoutConsignmentOrRemarksShowsTheMandatoryMessage() => HeadlessPlatform.Run(() =>
        {
            // Saving an empty object still creates a manifest, and its number comes back as the
            // response text.
            string manifest = new ServiceHelper().SaveData(Constants.Srv_SaveManifest, "{}").responsetxt;
            string bill = OnBill(manifest);
            var offload = OpenOffload(LoginTests.LogIn(LoginTests.FreshApp(), "connect1").FindByName<RadTabView>("tabView"));
            offload.manifest_number = manifest;
            // Choosing the manifest fills in the bill it is on.
            Assert.Equal(bill, offload.airwaybill_no);
            int before = HeadlessPlatform.Alerts.Count;
            offload.SaveCommand.Execute(null);
            // Without a consignment or remarks, the save is still refused.
            Assert.Equal(Constants.Msg_Heading_Error + ": " + Constants.Msg_AllMandatory, Alert(before));
        });

        [Fact]
        public void RemovingALinkedConsignmentTakesItOffTheTotals() => HeadlessPlatform.Run(() =>
        {
            string first = Consignment("Remove One", 4, "2.5");
            string second = Consignment("Remove Two", 1, "1");
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var vm = NewManifest(landing, tabs);
            foreach (var no in new[] { first, second })
            {
                vm.consignment_no = no;
                vm.AddConsignmentCommand.Execute(null);
            }
            var page = (Manifest)tabs.Items[2].Content;
            // Selects the first row in the grid so that the Remove button acts on it.
            page.FindByName<Telerik.XamarinForms.DataGrid.RadDataGrid>("grdData").SelectedItem = vm.GridSource[0];
            ((IButtonController)page.FindByName<ImageButton>("RemoveConsig")).SendClicked();
            Assert.Equal(new[] { second }, vm.GridSource.Select(r => r.ConsignmentNumber));
            // Removing the 4-piece, 2.5 row leaves only the second consignment: 1 piece, with its
            // weight shown as "1.0".
            Assert.Equal("1", vm.no_of_pieces);
            Assert.Equal("1.0", vm.weight);
            // The removed consignment goes back to the list it can be linked from.
            Assert.Contains(first, vm.ConsignmentList);

            // Reset clears the header fields, so they are filled again before the first
            // consignment is added back.
            landing.ToolbarItems.First(t => t.Text == "Reset").Command.Execute(null);
            (vm.origindesc, vm.destinationdesc, vm.mode_of_transportdesc, vm.consignment_no) = ("New Delhi", "Mumbai", "Road", first);
            vm.AddConsignmentCommand.Execute(null);
            // Reads the grid's own ItemsSource to check that only the re-added row is displayed
            // after Reset.
            Assert.Equal(new[] { first }, page.FindByName<Telerik.XamarinForms.DataGrid.RadDataGrid>("grdData").ItemsSource.Cast<ConsigGrid>().Select(r => r.ConsignmentNumber));
        });
    
        [Fact]
        public void OffloadByManifestSetsOffOnThatManifestsConsignmentsOnly() => HeadlessPlatform.Run(() =>
        {
            string[] numbers = { Consignment("Whole One", 1, "1"), Consignment("Whole Two", 1, "1"), Consignment("Other", 1, "1") };
            var service = new ServiceHelper();
            var manifests = new[] { service.SaveData(Constants.Srv_SaveManifest, "{}"), service.SaveData(Constants.Srv_SaveManifest, "{}") };
            // `i / 2` puts indexes 0 and 1 on the first manifest and index 2 on the second, so
            // only "Other" sits on another manifest.
            service.SaveData(Constants.Srv_SaveManifestChild, new JArray(numbers.Select((no, i) => new JObject { ["ManifestNumberId"] = manifests[i / 2].code, ["ConsignmentNumber"] = no })).ToString());
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var offload = OpenOffload(tabs);
            offload.manifest_number = manifests[0].responsetxt;
            offload.remarks = "short shipped";
            int before = HeadlessPlatform.Alerts.Count;
            offload.SaveCommand.Execute(null);
            Assert.Equal("Success: " + Constants.Msg_Saved_Success, Alert(before));
            var status = JArray.Parse(service.GetWebServiceJsonResponse("GetConsignmentRecords")).ToDictionary(c => (string)c["consignment_number"], c => (string)c["status_code"]);
            // Offloading the first manifest sets OFF on its two consignments, while "Other" keeps
            // BI.
            Assert.Equal(new[] { "OFF", "OFF", "BI" }, numbers.Select(no => status[no]));
        });
    }
}
