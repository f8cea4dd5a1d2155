/*
 * Shows a passcode screen for one provider. The constructor hooks the view model's alert and
 * back-navigation callbacks to this page. On entry completion, the code is checked against the
 * view model's provider list, then against a controller device user in SQLite. A match swaps this
 * page for the tech account page; otherwise an alert is shown.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProviderReportPassCodePage : ContentPage
	{
		public ProviderReportPassCodePage(ProviderDto provider)
		{
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			_provider = provider;
			vm = new ProviderReportPassCodeViewModel();
			// Callbacks are set only when empty, so any the view model already holds are kept.
			if (vm.DisplayAppDisconnectedMessage == null)
			{
				vm.DisplayAppDisconnectedMessage = async (string msg) =>
				{
					await DisplayAlert("WE ENCOUNTER AN ERROR", msg, "OK");
				};
			}
			if (vm.GoBackToParentPage == null)
			{
				vm.GoBackToParentPage = async () =>
				{
					await Navigation.PopModalAsync(true);
				};
			}
			BindingContext = vm;
			InitializeComponent();
			// passCodeEntry exists only after InitializeComponent, so focusing must follow it.
			passCodeEntry.Focus();
		}

		private ProviderReportPassCodeViewModel vm;
		private IDeviceInfo deviceInfo;
		private ProviderDto _provider;

		private bool ExecuteLogin(ProviderDto provider)
		{
			var result = false;
			// A code such as "123" fails the length check before the list is searched.
			if (vm.PassCodeText != null && vm.PassCodeText.Length >= 4 && vm.ProviderList != null && vm.ProviderList.Where(x => x.Name == provider.Name && x.PassCode == vm.PassCodeText).FirstOrDefault() != null)
			{
				result = true;
			}
			return result;
		}

		private async void passCodeEntry_Completed(object sender, EventArgs e)
		{
			if (ExecuteLogin(_provider))
			{
				passCodeEntry.Text = string.Empty;
				// Removing this page before pushing keeps it out of the back stack.
				Navigation.RemovePage(this);
				await Navigation.PushAsync(new TechAccountPage(_provider));
			}
			else
			{
				var userDetails = await SqliteHelpers.sqliteDatabase.GetDeviceUserByPassCode(vm.PassCodeText);
				if (userDetails != null && userDetails.IsController)
				{
					passCodeEntry.Text = string.Empty;
					Navigation.RemovePage(this);
					await Navigation.PushAsync(new TechAccountPage(_provider));
				}
				else
				{
					passCodeEntry.Text = string.Empty;
					await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
				}
			}
		}
	}
}
