using ValvoLix.Helper;
using ValvoLix.Models;
using Newtonsoft.Json;
using System;
using System.Reflection;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Airwaybill : ContentView
    {
        /// <summary>
        /// Read once, when the type is first used; throws if the user id property is absent, so a
        /// user id must be stored before this view is created.
        /// </summary>
        private static string userid = Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Holds this type's name for use in log entries.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {

        }      
    }
}
