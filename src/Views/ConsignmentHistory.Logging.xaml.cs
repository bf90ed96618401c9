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
        /// Read at each use, so it is the signed-in user's id; a missing key throws then.
        /// </summary>
        static string userid => Application.Current.Properties[ValvoLix.Helper.Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Resolves to "ConsignmentHistory" at type initialisation.
        /// </summary>
        static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();

    }
}
