using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    public partial class ConsignmentHistory : ContentView
    {
    }
}
