using Newtonsoft.Json;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
	public partial class ConsignmentHistory : ContentView
	{
	}
}
