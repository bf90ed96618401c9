/*
 * Runs the login screen: a LoginViewModel becomes the binding context, and its three events are
 * wired to two error alerts and to navigation. Pressing return in the user name entry moves focus
 * to the password entry, and pressing return there runs the view model's submit command. Each
 * field's label stack opens to 35 units and takes the focus colour when its entry gains focus, and
 * closes to 0 on losing focus only if the entry is empty. Every method writes entry and exit log
 * lines tagged with the class name and current user id, and passes caught exceptions to
 * ServiceHelper instead of rethrowing.
 */
using Acr.UserDialogs;
using ValvoLix.Helpers;
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        #region
        private ServiceHelper objSerHpr = new ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();
        //TextBox Control View Declaration
        private List<SetVisiblity> LstTextboxId = new List<SetVisiblity>();
        /// <summary>
        /// Read at each use, so every log line on this page carries the id held in application
        /// properties at that moment. A missing key throws then.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// GetCurrentMethod runs inside Login's static initializer here, so DeclaringType is Login
        /// and every log line gets "Login" as its class name.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        #endregion
        public Login()
        {
            // The entry log sits outside the try, so a missing user id key escapes the constructor
            // before the page is built.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                //viewmodel object declaration
                LoginViewModel vm = new LoginViewModel();
                // The binding context is set before InitializeComponent, so the XAML bindings
                // resolve against this view model as soon as they are created.
                BindingContext = vm;

                //view model 
                vm.DisplayInvalidDetailsPrompt += () =>
                {
                    DisplayAlert("Error", "Username and Password cannot be empty", "OK");
                };
                vm.DisplayInvalidLoginPrompt += () => {
                    // vm.Msg is read when the event fires, so the alert shows whatever message the
                    // view model stored before raising it.
                    DisplayAlert("Error", vm.Msg, "OK");
                };
                vm.NavigateToLandingPage += () =>
                {
                    NavigateToLandingPage();
                };
                // The named controls RadUserNm, RadPassword and the stacks are assigned here, so
                // the lines below must stay after this call.
                InitializeComponent();
                //TextBox Control View Object Initialization
                LstTextboxId.Add(new SetVisiblity("lblUname", "RadUserNm", "StkUserName"));
                // Each entry groups the x:Name values of one field's label, entry and surrounding
                // stack.
                LstTextboxId.Add(new SetVisiblity("lblPassword", "RadPassword", "StkPassword"));
                //user defined events
                RadUserNm.Completed += (object sender, EventArgs e) => { RadPassword.Focus(); };
                // Pressing return on the password entry submits the same way the bound command
                // does, with a null parameter.
                RadPassword.Completed += (object sender, EventArgs e) => { vm.SubmitCommand.Execute(null); };

            }
            catch (Exception ex)
            {
                // Inside a constructor, GetCurrentMethod().Name gives ".ctor", so that is the
                // method name reported with the exception.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        //PUSH to landing page 
        public async void NavigateToLandingPage()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Shows a progress overlay with a light grey colour, tied to the page's "IsBusy"
                // property.
                Loading.AddProgressDisplay(this, "IsBusy", "#dcdcdc");
                // The push is only queued on the main thread, so this method returns and logs its
                // exit before navigation happens. The surrounding try covers only the queuing.
                Device.BeginInvokeOnMainThread(async () => {
                    // Wrapping LandingPage in a NavigationPage gives it its own navigation stack.
                    // The modal push places it above Login.
                    NavigationPage NP = new NavigationPage(new LandingPage());
                    await Navigation.PushModalAsync(NP);
                });
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        private void UserNm_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // A height of 35 reveals the stack that holds the field's label.
                StkUserName.HeightRequest = 35;
                // FindByName searches the XAML namescope by x:Name. A null result or a non-Label
                // match throws here or on the next line, and the catch below logs it.
                Label label = (Label)StkUserName.FindByName("lblUname");
                label.TextColor = Constants.FocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        private void UserNm_UnFocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // If sender is not a RadEntry, radEntry is null, and the next line throws into the
                // catch.
                RadEntry radEntry = sender as RadEntry;

                // Collapses only when nothing was typed. For example, "abc" keeps the label at
                // height 35 and "" hides it at 0. The colour reset below runs either way.
                if (radEntry.Text == null || radEntry.Text == string.Empty)
                {
                    StkUserName.HeightRequest = 0;
                }
                Label label = (Label)StkUserName.FindByName("lblUname");
                label.TextColor = Constants.UnFocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        private void Pass_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                StkPassword.HeightRequest = 35;
                Label label = (Label)StkPassword.FindByName("lblPassword");
                label.TextColor = Constants.FocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        private void Pass_UnFocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                RadEntry radEntry = sender as RadEntry;
                // Same rule as the user name field: a non-empty password keeps its label stack
                // open.
                if (radEntry.Text == null || radEntry.Text == string.Empty)
                {
                    StkPassword.HeightRequest = 0;
                }
                Label label = (Label)StkPassword.FindByName("lblPassword");
                label.TextColor = Constants.UnFocusColor;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        private void ForgotPass_Tapped(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Shows only an informational alert built from constant title, button and message
                // text.
                UserDialogs.Instance.Alert(new AlertConfig() { Title = Constants.Msg_Heading_Info, OkText = Constants.Msg_Options_Ok, Message = Constants.Msg_ForgotPassword });
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, (MethodBase.GetCurrentMethod()).Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
}
