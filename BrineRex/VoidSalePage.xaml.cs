/*
 * Shows a void-sale screen for one payment: it binds a view model built from that payment, wires
 * the model's notification and go-back callbacks to an alert and a page pop, and adds a logout
 * toolbar item.
 */
using Autofac;
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VoidSalePage : ContentPage
	{
		private VoidSaleViewModel vm;

		public VoidSalePage(ReportPaymentDto payment)
		{

			this.ToolbarItems.Add(new ToolbarItem("Log out ",null,Logout, ToolbarItemOrder.Primary, 0));

			vm = new VoidSaleViewModel(payment);

			// The handler is attached only when none is set yet; the page closes after the alert
			// is dismissed.
			if(vm.DisplayNotification == null)
				vm.DisplayNotification += async (string s) =>
				{
					await DisplayAlert("Void Sale", s, "Done");
					await Navigation.PopAsync();
				};
			if (vm.GoBackToPreviousPage == null)

				vm.GoBackToPreviousPage += async () =>
				{
					await Navigation.PopAsync();
				};

			BindingContext = vm;
			InitializeComponent();
		}




		private async void Logout()
		{
			App.TerminalAuthenticated = false;
			// Logout clears terminal authentication before showing the pass code page modally.
			await Navigation.PushModalAsync(new PassCodePage(), true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Makes the void command's enabled state be re-evaluated each time the page appears.
			vm.ProcessVoidSaleCommand.ChangeCanExecute();
		}
	}
}
