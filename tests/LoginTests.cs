/*
 * Covers login and landing for each user type, and supplies the helpers other test classes use to
 * get a logged-in landing page. `FreshApp` persists a logged-out flag before creating and loading
 * a new `App`. `LogIn` fills the login view model, submits, pumps events and returns the page
 * pushed onto the modal stack. The tests check the tabs each user type sees, logout, and the two
 * failure prompts.
 */
using System.Linq;
using Telerik.XamarinForms.Primitives;
using ValvoLix.ViewModel;
using ValvoLix.Views;
using Xamarin.Forms;
using Stubs.Platform;
using Xunit;

namespace ValvoLix.Tests
{
    [Collection("app")]
    public class LoginTests
    {
        /// <summary>
        /// Kept so the first test can open a page on the app the fixture started.
        /// </summary>
        readonly AppFixture fixture;
        public LoginTests(AppFixture fixture) { this.fixture = fixture; }

        internal static App FreshApp()
        {
            // Saved before the new `App` is created, so the app starts on the login page.
            Application.Current.Properties["IsAppUserLoggedIn"] = "false";
            Application.Current.SavePropertiesAsync().Wait();
            var app = new App();
            Stubs.Platform.HeadlessPlatform.LoadApplication(app);
            return app;
        }

        internal static LandingPage LogIn(App app, string user)
        {
            var login = (Login)((NavigationPage)app.MainPage).CurrentPage;
            var vm = (LoginViewModel)login.BindingContext;
            vm.Uname = user;
            vm.Password = "secret";
            vm.SubmitCommand.Execute(null);
            Stubs.Platform.HeadlessPlatform.DoEvents();
            // The landing page arrives as the current page of a NavigationPage pushed modally, and
            // the last modal entry is taken.
            return (LandingPage)((NavigationPage)login.Navigation.ModalStack.Last()).CurrentPage;
        }

        static string[] Tabs(LandingPage page) =>
            page.FindByName<RadTabView>("tabView").Items.Select(t => t.HeaderText).ToArray();

        [Fact]
        public void StartOpensLoginWhenNoUserIsLoggedIn() => HeadlessPlatform.Run(() =>
        {
            Assert.IsType<Login>(ValvoLix.Start.Host.OpenPage(fixture.App));
        });

        [Fact]
        public void EachUserTypeLandsOnItsOwnTabsAndLogsOut() => HeadlessPlatform.Run(() =>
        {
            var customer = LogIn(FreshApp(), "customer1");
            // A customer sees two tabs, while a connecting user sees six.
            Assert.Equal(new[] { "Consignment History", "Consignment Booking" }, Tabs(customer));
            Assert.Equal("Customer", Application.Current.Properties["AppUserType"]);

            var connecting = LogIn(FreshApp(), "connect1");
            Assert.Equal(new[] { "Booking History", "Consignment Booking", "Manifest Booking", "Update Status", "Offload", "Airway Bill" }, Tabs(connecting));

            // The navigation page is captured before logout so its current page can be checked
            // after the landing page is gone.
            var nav = (NavigationPage)connecting.Parent;
            connecting.LogoutCommand.Execute(null);
            HeadlessPlatform.DoEvents();
            Assert.IsType<Login>(nav.CurrentPage);
            Assert.Equal("false", Application.Current.Properties["IsAppUserLoggedIn"]);
        });

        [Fact]
        public void WrongUserAndEmptyFieldGetTheirPrompts() => HeadlessPlatform.Run(() =>
        {
            var app = FreshApp();
            var login = (Login)((NavigationPage)app.MainPage).CurrentPage;
            var vm = (LoginViewModel)login.BindingContext;
            string prompt = null;
            vm.DisplayInvalidDetailsPrompt += () => prompt = "details";
            vm.DisplayInvalidLoginPrompt += () => prompt = "login";
            vm.Uname = "customer1";
            // No password has been set on this fresh login, so the missing-details prompt is
            // expected.
            vm.SubmitCommand.Execute(null);
            Assert.Equal("details", prompt);
            vm.Uname = "nobody";
            vm.Password = "secret";
            // A complete but unknown user raises the invalid-login prompt instead.
            vm.SubmitCommand.Execute(null);
            Assert.Equal("login", prompt);
            // Neither failure may push the landing page.
            Assert.Empty(login.Navigation.ModalStack);
        });
    }
}
