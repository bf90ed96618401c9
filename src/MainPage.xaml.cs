/*
 * Builds the main page from its compiled XAML and logs entry and exit with the current user id; a
 * failure while loading the markup is logged as an error and not rethrown.
 */
using System;
using ValvoLix.Helper;
using System.Reflection;
using ValvoLix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Read at each use, so a later sign-in changes it.
		/// </summary>
		private static string userid => App.Current.Properties[Constants.App_Prop_UserId].ToString();
		/// <summary>
		/// Set once by reflection when the type initializes, giving this class's name as the log
		/// source.
		/// </summary>
		private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
		public LoggerHelper ObjLogger = new LoggerHelper();
		public MainPage()
		{
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
				InitializeComponent();
			}
			catch(Exception ex)
			{
				ObjLogger.Log(LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid);
			}
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
	}
}
