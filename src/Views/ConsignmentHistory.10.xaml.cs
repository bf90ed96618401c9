using Newtonsoft.Json;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsignmentHistory : ContentView
	{
	}
}
