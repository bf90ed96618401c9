/*
 * A Xamarin.Forms content view whose constructor loads its XAML-defined layout, logging entry and
 * exit under the current user id. A failure while loading is sent to the service helper's mobile
 * log rather than thrown.
 */
using ValvoLix.Helpers;
using System;
using System.Reflection;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvoLix.Helper;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneratePDF : ContentView
    {
        #region Variables
        Helper.ServiceHelper objSerHpr = new Helper.ServiceHelper();
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// Read at each use, so a later sign-in is picked up; a missing key throws.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Set once when the type is initialized; the declaring type here is this class, so log
        /// entries carry its name.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        #endregion Variables

        #region Constructor

        public GeneratePDF(string InputData)
        {
            // This call sits outside the try, so a missing user id throws from the constructor.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the view is still returned, possibly without its XAML
                // content; the recorded method name is ".ctor".
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
        #endregion Constructor
    }
}
