using System;
using Stubs.Platform;
using ValvoLix.Helper;
using Xamarin.Forms;

namespace ValvoLix.Start
{
    /// <summary>
    /// Does what the phone's host does: sets up the platform, registers the app's services,
    /// points the app at its web service and starts the app.
    /// </summary>
    public static class Host
    {
        /// <summary>Setting that names the web service's address, e.g. http://127.0.0.1:5080</summary>
        public const string ServiceSetting = "VALVOLIX_SERVICE_URL";

        /// <summary>Starts the app on the platform's UI thread and returns once its start-up work has finished.</summary>
        public static App Start()
        {
            HeadlessPlatform.Init();
            DependencyService.Register<ISystemHelper, SystemHelper>();
            App app = null;
            HeadlessPlatform.Run(() =>
            {
                app = new App();
                HeadlessPlatform.LoadApplication(app);
                // After new App(): ServiceHelper reads Application.Current when first touched.
                string service = (Environment.GetEnvironmentVariable(ServiceSetting) ?? "http://127.0.0.1:5080").TrimEnd('/');
                ServiceHelper.WebServiceURL = service + "/Mobile.svc/";
                ServiceHelper.WebServicePDFURL = service + "/PDFService.svc/";
                app.SendStart();
            });
            return app;
        }

        public static Page OpenPage(Application app) =>
            app.MainPage is NavigationPage nav ? nav.CurrentPage : app.MainPage;

        public static void Main()
        {
            var app = Start();
            Console.WriteLine("Opened page: " + OpenPage(app).GetType().Name);
        }
    }
}
