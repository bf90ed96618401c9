using Xamarin.Forms;
using Telerik.XamarinForms.DataGrid;
using ValvoLix.Common;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentHistory : ContentView
    {
    }
}
