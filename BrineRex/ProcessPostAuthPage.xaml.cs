/*
 * Builds the post-authorization screen for a sale order: it creates the view model, adds a toolbar
 * item with the terminal user's name, gives the view model an alert callback if it has none, then
 * binds to it.
 */
using System;
using Autofac;
using BrineRex.DtoModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessPostAuthPage : ContentPage
	{
		ProcessPostAuthViewModel vm;
		public ProcessPostAuthPage(SaleOrderDto saleOrder)
		{
			InitializeComponent();

			vm = new ProcessPostAuthViewModel(saleOrder);

			if (App.TerminalUser.UserName != null)
			{
				var tUI = new Xamarin.Forms.ToolbarItem(
					App.TerminalUser.UserName == null ? "" : App.TerminalUser.UserName,
					null,
					new Action(GoNoWhere),
					ToolbarItemOrder.Primary,
					0);
				this.ToolbarItems.Add(tUI);
			}

			// The callback is set only if the view model left it null. After the alert is
			// dismissed, the page pops itself off the navigation stack.
			if (vm.DisplayNotification is null)
			{
				vm.DisplayNotification = new Action<string>(async (s) => 
				{
					await DisplayAlert("Post Authorization", s, "Done");
					await Navigation.PopAsync(true);
				});
			}
			BindingContext = vm;

		}

		/// <summary>
		/// Command for the user-name toolbar item, so tapping the name does nothing.
		/// </summary>
		void GoNoWhere() { }
	}
}
