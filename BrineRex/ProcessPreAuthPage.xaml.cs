/*
 * Shows a pre-authorization screen for a sale order through a ProcessPreAuthViewModel, puts the
 * terminal user's name in the toolbar, and turns the view model's notifications into an alert
 * followed by a return to the navigation root.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessPreAuthPage : ContentPage
	{
        ProcessPreAuthViewModel vm;
        public ProcessPreAuthPage(SaleOrderDto saleOrder)
		{
            vm = new ProcessPreAuthViewModel(saleOrder, true);
            if (App.TerminalUser.UserName != null)
            {
                // The action only runs GoNoWhere, which is empty, so the item just displays the
                // name.
                this.ToolbarItems.Add(new ToolbarItem(App.TerminalUser.UserName ?? "", null, () => GoNoWhere() , ToolbarItemOrder.Primary, 0));
            }
            // Keeps any callback the view model already has.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = async (s) =>
                {
                    
                    await DisplayAlert("Pre Authorization", s, "Done");
                    // Pops only when the stack holds pages, after the user closes the alert.
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopToRootAsync(true);
                    }
                    return;

                };
            }
            BindingContext = vm;
            InitializeComponent();
            
        }

        void GoNoWhere() { }
	}
}
