/*
 * Checks the history tab of a connecting user. Consignments, a manifest and an airway bill are
 * saved straight through the service, each found in the history view model's lists, and selecting
 * a list item must open that record in its tab. The second test checks that changing the
 * consignment list while the slide shows another page opens nothing, even when a stale static id
 * is waiting.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Telerik.XamarinForms.DataControls;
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
    public class HistoryTests
    {
        public HistoryTests(AppFixture fixture) { }

        /// <summary>
        /// Returns the service's response text, which these tests use as the saved record's number.
        /// </summary>
        internal static string Save(string endpoint, JObject record) =>
            new ServiceHelper().SaveData(endpoint, record.ToString()).responsetxt;

        [Fact]
        public void HistoryListsSavedRecordsAndOpensTheSelectedOne() => HeadlessPlatform.Run(() =>
        {
            string first = Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "History One", ["createby"] = 301 });
            string second = Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "History Two", ["createby"] = 301 });
            string manifest = Save(Constants.Srv_SaveManifest, new JObject { ["remarks"] = "history", ["createby"] = 301 });
            // Six hex characters from a new GUID make the bill number unlikely to clash with
            // earlier runs.
            string awb = Save(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = "HIS-" + System.Guid.NewGuid().ToString("N").Substring(0, 6), ["createby"] = 301 });

            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            // Tab 0 holds the history page for this user.
            var history = (ConsignmentHistory)tabs.Items[0].Content;
            var vm = (ConsignmentHistoryViewModel)history.BindingContext;
            Assert.Contains(first, vm.ConsignmentData.Select(c => c.consignment_number));
            Assert.Contains(second, vm.ConsignmentData.Select(c => c.consignment_number));
            Assert.Contains(manifest, vm.ManifestDetails.Select(m => m.manifest_number));
            Assert.Contains(awb, vm.AWBDetails.Select(a => a.airwaybill_no));

            // Selecting an item in the list is enough to open that booking in tab 1.
            AirwaybillTests.Field<RadListView>(history, "ConsignmentList").SelectedItem = vm.ConsignmentData.First(c => c.consignment_number == second);
            HeadlessPlatform.DoEvents();
            var booking = (ConsignmentBookingViewModel)tabs.Items[1].Content.BindingContext;
            Assert.Equal(second, booking.consignment_number);
            Assert.Equal("History Two", booking.consignee_name);

            // The New toolbar command must replace the opened booking with an empty one.
            landing.ToolbarItems.First(t => t.Text == "New").Command.Execute(null);
            HeadlessPlatform.DoEvents();
            booking = (ConsignmentBookingViewModel)tabs.Items[1].Content.BindingContext;
            Assert.True(string.IsNullOrEmpty(booking.consignment_number));
            Assert.True(string.IsNullOrEmpty(booking.consignee_name));

            tabs.SelectedItem = tabs.Items[0];
            history = (ConsignmentHistory)tabs.Items[0].Content;
            // Slide index 1 is used here to reach the manifest list before selecting in it.
            AirwaybillTests.Field<RadSlideView>(history, "slideView").SelectedIndex = 1;
            AirwaybillTests.Field<RadListView>(history, "ManifestList").SelectedItem = ((ConsignmentHistoryViewModel)history.BindingContext).ManifestDetails.First(m => m.manifest_number == manifest);
            HeadlessPlatform.DoEvents();
            // Opening a manifest switches the selected tab to tab 2.
            Assert.Same(tabs.Items[2], tabs.SelectedItem);
            Assert.Equal(manifest, ((ManifestViewModel)tabs.Items[2].Content.BindingContext).manifest_number);
        });

        [Fact]
        public void ConnectingListChangeWithNothingSelectedOnTheSlideOpensNoRecord() => HeadlessPlatform.Run(() =>
        {
            string no = Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "History Stale", ["createby"] = 301 });
            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var history = (ConsignmentHistory)tabs.Items[0].Content;
            // The slide is moved away from the consignment list before that list's selection
            // changes.
            AirwaybillTests.Field<RadSlideView>(history, "slideView").SelectedIndex = 1;
            // An id left by an earlier tap whose record did not open.
            ConsignmentBookingViewModel.SelectedConsign_Id = ((ConsignmentHistoryViewModel)history.BindingContext).ConsignmentData.First(c => c.consignment_number == no).consignment_id;
            AirwaybillTests.Field<RadListView>(history, "ConsignmentList").SelectedItem = ((ConsignmentHistoryViewModel)history.BindingContext).ConsignmentData.First();
            HeadlessPlatform.DoEvents();
            // The result is captured before the static id is reset, so the reset still happens
            // when the assertion fails and the id cannot leak into later tests.
            bool opened = tabs.SelectedItem != tabs.Items[0];
            ConsignmentBookingViewModel.SelectedConsign_Id = -1;
            Assert.False(opened);
        });
    }
}
