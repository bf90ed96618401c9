using ValvoLix.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using System.Reflection;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {

        /// <summary>
        /// Static, so it is read once when the class is first used; later sign-ins keep the first
        /// user's id, and a missing key throws then.
        /// </summary>
        static string userid = Application.Current.Properties[ValvoLix.Helper.Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Resolves to "ConsignmentHistory" at type initialisation.
        /// </summary>
        static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

    }
}
