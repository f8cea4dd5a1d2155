/*
 * Lets the user allocate tips across a sale order through a TipAllocationViewModel built from that
 * order. The constructor sets the view model's result callback, binds the view model and then
 * loads the XAML. Focusing a tip entry clears it and shows a toast. Completing it reformats the
 * text as currency and refreshes the view model's list. The close button returns to the root page.
 */
using System;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipAllocationPage : ContentPage
    {
        TipAllocationViewModel vm;
        private SaleOrderDto _saleOrder;
        IDeviceInfo deviceInfo;
        private bool _popToRoot;

        public TipAllocationPage(SaleOrderDto saleOrder, bool popToRoot)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            _saleOrder = saleOrder;
			_popToRoot = popToRoot;

			vm = new TipAllocationViewModel(_saleOrder);
            // The page's handler is attached only when the view model has none of its own.
            if (vm.DisplayUpdateResult == null)
            {
                vm.DisplayUpdateResult = async (s) =>
                {
                    // Any result containing "Updated" is treated as success and then triggers
                    // navigation. Any other string becomes the alert title.
                    if (s.Contains("Updated"))
                    {  
                        await this.DisplayAlert("Tips Updated", "", "OK");
						// The popToRoot argument chooses between going back one page and returning
						// to the root page.
						if (_popToRoot)
						{
							await Navigation.PopToRootAsync();
						}
						else
						{
							await Navigation.PopAsync();
						}
                    }
                    else{
                        await this.DisplayAlert(s, "Please try again", "OK");
                    }
                };
            }
            BindingContext = vm;

            InitializeComponent();
        }

        void TipEntry_Focused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Text = "";
            deviceInfo.ShortToast("Please hit ENTER when done to confirm ammount");
        }

        void TipEntry_Completed(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;
            decimal tip;
            decimal.TryParse(entry.Text, out tip);
            // A failed parse leaves tip at 0, so bad input, zero or a negative value all blank the
            // entry. For example, "12.5" shows as "$12.50" in a US culture.
            if (tip > 0)
            {
                entry.Text = tip.ToString("c");
            }
            else { entry.Text = ""; }

            // Runs after every completion, including one that blanked the entry.
            vm.UpdateListView();
        }

        async void CloseBtn_Clicked(object sender, EventArgs e)
        {
            // Only navigates when the stack holds any pages at all.
            if (Navigation.NavigationStack.Count > 0)
            {
                await Navigation.PopToRootAsync();
            }
        }
    }
}
