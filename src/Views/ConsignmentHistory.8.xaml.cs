using Xamarin.Forms;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {
    }
}
