using Acr.UserDialogs;
using ValvoLix.DTOS;
using ValvoLix.Models;
using ValvoLix.Services;
using ValvoLix.Services.UWP;
using ValvoLix.Utility;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsignmentHistory : ContentView {
		/// <summary>
		/// InitializeComponent must run first, because LV and the navigation buttons only exist
		/// once the XAML has been loaded.
		/// </summary>
		public ConsignmentHistory() {
			InitializeComponent();

			// ----------------------------------------------------
			// Set event handlers on statically declared controls
			// ----------------------------------------------------
			LV.ItemSelected +=
				new SelectedItemChangedEventHandler((object sender, SelectedItemChangedEventArgs e) => {
					if (LV.SelectedItem == null) {
						return;
					}
				});


			// Each button is wired to its own handler, and all of them go through NavigationCheck,
			// so page movement is decided in one place.
			btnFirst.Clicked += OnNavigrationClick_FIRST;
			btnLast.Clicked += OnNavigrationClick_LAST;
			btnNext.Clicked += OnNavigrationClick_NEXT;
			btnPrev.Clicked += OnNavigrationClick_PREV;
			btnGo.Clicked += OnNavigrationClick_GO;

		}
		private void OnNavigrationClick_FIRST(object sender, EventArgs e) {
			// The current page is read when the button is clicked rather than stored, so it always
			// matches the page on screen.
			NavigationCheck(NavigationClick.FIRST, GetCurrentPage());
		}
		private void OnNavigrationClick_PREV(object sender, EventArgs e) {
			NavigationCheck(NavigationClick.PREV, GetCurrentPage());
		}
		private void OnNavigrationClick_NEXT(object sender, EventArgs e) {
			NavigationCheck(NavigationClick.NEXT, GetCurrentPage());
		}
		private void OnNavigrationClick_LAST(object sender, EventArgs e) {
			NavigationCheck(NavigationClick.LAST, GetCurrentPage());
		}
		private void OnNavigrationClick_GO(object sender, EventArgs e) {
			NavigationCheck(NavigationClick.GO, GetCurrentPage());
		}
	}
}
