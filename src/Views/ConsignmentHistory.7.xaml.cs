using ConsignmentObjects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RestWcfJsonClass;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentHistory : ContentView
    {
    }
}
