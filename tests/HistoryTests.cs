using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Primitives;
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using ValvoLix.Views;
using Xamarin.Forms;
using Xunit;

namespace ValvoLix.Tests
{
    [Collection("app")]
    public class HistoryTests
    {
        public HistoryTests(AppFixture fixture) { }

        internal static string Save(string endpoint, JObject record) =>
            new ServiceHelper().SaveData(endpoint, record.ToString()).responsetxt;

        [Fact]
        public void HistoryListsSavedRecordsAndOpensTheSelectedOne()
        {
            string first = Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "History One", ["createby"] = 301 });
            string second = Save(Constants.Srv_SaveConsg, new JObject { ["consignee_name"] = "History Two", ["createby"] = 301 });
            string manifest = Save(Constants.Srv_SaveManifest, new JObject { ["remarks"] = "history", ["createby"] = 301 });
            string awb = Save(Constants.Srv_SaveAWB, new JObject { ["airwaybill_no"] = "HIS-" + System.Guid.NewGuid().ToString("N").Substring(0, 6), ["createby"] = 301 });

            var landing = LoginTests.LogIn(LoginTests.FreshApp(), "connect1");
            var tabs = landing.FindByName<RadTabView>("tabView");
            var history = (ConsignmentHistory)tabs.Items[0].Content;
            var vm = (ConsignmentHistoryViewModel)history.BindingContext;
            Assert.Contains(first, vm.ConsignmentData.Select(c => c.consignment_number));
            Assert.Contains(second, vm.ConsignmentData.Select(c => c.consignment_number));
            Assert.Contains(manifest, vm.ManifestDetails.Select(m => m.manifest_number));
            Assert.Contains(awb, vm.AWBDetails.Select(a => a.airwaybill_no));

            var list = history.FindByName<RadListView>("ConsignmentList") ?? (RadListView)history.GetType()
                .GetField("ConsignmentList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(history);
            list.SelectedItem = vm.ConsignmentData.First(c => c.consignment_number == second);
            SpinWait.SpinUntil(() => tabs.Items[1].Content is ConsignmentBooking b && b.BindingContext is ConsignmentBookingViewModel bvm && bvm.consignment_number == second, 5000);
            var booking = (ConsignmentBookingViewModel)tabs.Items[1].Content.BindingContext;
            Assert.Equal(second, booking.consignment_number);
            Assert.Equal("History Two", booking.consignee_name);
        }
    }
}
