using ValvoLix.Helper;
using Newtonsoft.Json;
using System;
using System.Reflection;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    public partial class Airwaybill : ContentView
    {
        /// <summary>
        /// Read at each use; throws if the user id property is absent.
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Holds this type's name for use in log entries.
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        readonly ServiceHelper objSerHpr = new ServiceHelper();
        public ValvoLix.Helpers.LoggerHelper ObjLogger = new ValvoLix.Helpers.LoggerHelper();
        /// <summary>
        /// Raised while the view model is first bound, so the console/direct selection it brings
        /// in is not taken for a user's change.
        /// </summary>
        private bool suppressTypeChange = true;

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {

        }      
    }
}
