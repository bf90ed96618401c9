using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValvoLix.DTO;
using System.Collections.ObjectModel;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignmentHistory : ContentView
    {
        PostResolutionComments prod = null;
        GetResolutionCommentData GD;
        /// <summary>
        /// Created up front so later additions notify anything bound to it.
        /// </summary>
        ObservableCollection<GetResolutionCommentData> Commentlist = new ObservableCollection<GetResolutionCommentData>();
        string id = "";
        Image imageUrl = new Image();
        public ConsignmentHistory()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs, so it
            // must come first.
            InitializeComponent();
        }
    }
}
