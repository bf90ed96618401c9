/*
 * Supplies logging context for the ConsignmentBooking view: the current user's id and this class's
 * name.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvoLix.Helper;
using Acr.UserDialogs;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.DataGrid;
using ValvoLix;

namespace ValvoLix.Views
{
    public partial class ConsignmentBooking : ContentView
    {
        /// <summary>
        /// Re-read from application properties on every access, so it is never cached.
        /// </summary>
        static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Set once at static initialization, where the current method is the type initializer, so
        /// this yields "ConsignmentBooking".
        /// </summary>
        static string LogClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name.ToString();
    }
}
