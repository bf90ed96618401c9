/*
 * Handles the login form: it checks that both fields are filled, looks the user up in the service
 * by user name, and maps the returned type code to a module name. On success it stores the user
 * id, type code, type name and a logged-in flag in the application properties, which the other
 * view models read, then hands control back to the page through NavigateToLandingPage.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// View model for the login form. It looks the user up in the service and stores the user in
    /// the application properties that the pages read.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = (e, n) => { };
        /// <summary>
        /// The page must assign all three actions before submitting; OnSubmit invokes them without
        /// a null check.
        /// </summary>
        public Action DisplayInvalidDetailsPrompt;
        public Action DisplayInvalidLoginPrompt;
        public Action NavigateToLandingPage;
        public LoggerHelper ObjLogger = new LoggerHelper();
        private ServiceHelper objSerHpr = new ServiceHelper();
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

        /// <summary>
        /// User type codes of the service, in the order of the type names.
        /// </summary>
        private static readonly string[] UserTypes = { Constants.ModuleNm_Customer, Constants.ModuleNm_PickupPerson, Constants.ModuleNm_ConnectingPerson, Constants.ModuleNm_ReceivingPerson, Constants.ModuleNm_DeliverPerson };

        private string uname, password;
        public string Uname
        {
            get { return uname; }
            set { uname = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(Uname))); }
        }
        public string Password
        {
            get { return password; }
            set { password = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(Password))); }
        }
        public string Msg { get; set; }
        public ICommand SubmitCommand { get; set; }

        public LoginViewModel()
        {
            SubmitCommand = new Command(OnSubmit);
        }

        public void OnSubmit()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), nameof(OnSubmit));
            if (string.IsNullOrWhiteSpace(Uname) || string.IsNullOrWhiteSpace(Password))
            {
                DisplayInvalidDetailsPrompt();
                return;
            }
            // The user name is trimmed before it is appended to the lookup URL.
            string response = objSerHpr.GetWebServiceJsonResponse(Constants.Srv_GetUserDetails + Uname.Trim());
            UserResult user = response == string.Empty ? null : JsonConvert.DeserializeObject<UserResult>(response);
            // Valid codes run from 1 to the number of user types; a code of 3, for example, maps
            // to the connecting person.
            if (user == null || user.usertype == null || user.usertype < 1 || user.usertype > UserTypes.Length)
            {
                Msg = "Invalid User Name or Password";
                DisplayInvalidLoginPrompt();
                return;
            }
            Application.Current.Properties[Constants.App_Prop_UserId] = user.userid.ToString();
            Application.Current.Properties[Constants.App_Prop_UserTypeCd] = user.usertype.ToString();
            Application.Current.Properties[Constants.App_Prop_UserType] = UserTypes[user.usertype.Value - 1];
            // Stored as the text "true", not as a boolean.
            Application.Current.Properties[Constants.App_Prop_IsUserLoggedIn] = "true";
            // The save is started without awaiting it, so navigation does not wait for the
            // properties to be written.
            Application.Current.SavePropertiesAsync();
            NavigateToLandingPage();
        }
    }
}
