/*
 * Shows a category page for one provider and wires its view model to the platform: toasts go
 * through the device-info dependency service, and ticket navigation pushes a Ticket3Page. The Home
 * toolbar item pops back to the root page, and tapping the shopping cart also opens the ticket
 * page. Construction ends by demanding a passcode if the terminal is not yet authenticated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Category3Page : ContentPage
    {
        IDeviceInfo deviceInfo;

        Category3ViewModel vm;

        public Category3Page(ProviderDto provider)
        {
            InitializeComponent();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            vm = new Category3ViewModel(provider);
            this.BindingContext = vm;
            ToolbarItems.Add(new ToolbarItem("Home ", null, async () => {
                await GotoRootPage();
            }, ToolbarItemOrder.Primary, 0));

            // Each callback is assigned only when it is null, so a handler already set on the view
            // model is kept.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    deviceInfo.ShortToast(s);
                };
            }
            if (vm.GoToTicketPage == null)
            {
                vm.GoToTicketPage = async () =>
                {
                    await this.Navigation.PushAsync(new Ticket3Page());
                };
            }
            shoppingCart.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(new Ticket3Page());
                })
            });
            // This is an async void call that is not awaited, so the constructor returns before
            // the passcode modal is pushed.
            GetAuthenticated();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                // The passcode page is pushed modally over this page while the static flag is
                // false.
                await this.Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        async Task GotoRootPage()
        {
            // PopToRootAsync runs only when the navigation stack holds at least one page.
            if (this.Navigation.NavigationStack.Any())
            {
                await this.Navigation.PopToRootAsync();
            }
        }

        async Task GotoTicketPage()
        {
            // As in GotoRootPage, the push happens only when the stack is not empty.
            if (this.Navigation.NavigationStack.Any())
            {
                await this.Navigation.PushAsync(new Ticket3Page());
            }
        }
    }
}
