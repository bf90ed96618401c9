/*
 * Sets up the app. On first run it seeds the stored login properties with defaults, then opens the
 * landing page or the login page based on the stored logged-in flag. On start it registers a
 * file-based font resolver for PDFsharp, and it saves properties on sleep and resume.
 */
using Xamarin.Forms;
using ValvoLix.Helper;
using ValvoLix.Views;
using PdfSharp.Fonts;

namespace ValvoLix
{    public partial class App : Application
{
    public App()
    {
        InitializeComponent();

        // Defaults are added only when the logged-in key is missing, so values kept from an
        // earlier run are not overwritten.
        if (!Application.Current.Properties.ContainsKey(Constants.App_Prop_IsUserLoggedIn))
        {
            Application.Current.Properties.Add(Constants.App_Prop_IsUserLoggedIn, "false");
            Application.Current.Properties.Add(Constants.App_Prop_UserId, string.Empty);
            Application.Current.Properties.Add(Constants.App_Prop_UserType, string.Empty);
            Application.Current.Properties.Add(Constants.App_Prop_UserTypeCd, string.Empty);
        }
        Application.Current.SavePropertiesAsync();

       
        MainPage = new NavigationPage(new Login());

        // The flag is stored as a string and lower-cased before comparing, so "True" also counts.
        // Any other value, including the seeded "false", shows Login.
        if (Application.Current.Properties[Constants.App_Prop_IsUserLoggedIn].ToString().ToLower() == "true")
        {
            MainPage = new NavigationPage(new LandingPage()); 
        }
        else
        {
            MainPage = new NavigationPage(new Login());              
        }

    }

    /// <summary>
    /// PDFsharp looks up fonts through GlobalFontSettings.FontResolver, which is assigned here.
    /// </summary>
    protected override void OnStart()
    {
        // Handle when your app starts
        GlobalFontSettings.FontResolver = new FileFontResolver();
    }

    protected override void OnSleep()
    {
        // Handle when your app sleeps
        Application.Current.SavePropertiesAsync();
    }

    protected override void OnResume()
    {
        // Handle when your app resumes
        
        Application.Current.SavePropertiesAsync();
    }
}
}
