/*
 * Shows a list of customer check-ins bound to CheckInListViewModel and acts on the user's choice
 * for a selected check-in. The constructor builds the view model and connects its notification
 * callback to an action sheet. The sheet's answer opens serving, checks out, deletes, or simply
 * leaves the page. The binding context is set before InitializeComponent. Controllers also get a
 * toolbar action that deletes all sign-ins through the API. View-only pages are closed modally and
 * other pages are popped.
 */
using BrineRex.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckinListPage : ContentPage
	{

        CheckInListViewModel vm;

        /// <summary>
        /// Decides how BackBtn_Clicked closes the page: true means the page is closed with
        /// PopModalAsync.
        /// </summary>
        private bool _viewOnly;

        public CheckinListPage(bool viewOnly = false)
        {
            _viewOnly = viewOnly;

            vm = new CheckInListViewModel(_viewOnly);

            if (App.TerminalUser.IsController)
            {
                ToolbarItems.Add(new ToolbarItem("Cancel-All ", null, CancelAll, ToolbarItemOrder.Primary, 0));
            }

            // The callback is assigned only when the view model has none, so any handler already
            // set is kept.
            if(vm.DisplayNotification == null)
                vm.DisplayNotification = async (s) =>
                {
                    var action = await DisplayActionSheet(s, "CANCEL", null,
                                             " ", " SERVING", " ", " CHECKOUT", " ", " DELETE");
                    switch (action)
                    {
                        case " SERVING":

                            await DoServing();
                            break;

                        case " CHECKOUT":
                            vm.OpenTicket();
                            
                            await Navigation.PopAsync();
                            break;

                        case " DELETE":
                            //Remove checked-in assignment
                            vm.DeleteCheckIn();                            
                            await Navigation.PopAsync();
                            break;

                        // Reached by CANCEL and by the blank spacer entries, so any answer other
                        // than the three actions still leaves the page.
                        default:
                            await Navigation.PopAsync();
                            break;
                    }
                    return;
                };

            BindingContext = vm;

            // The view model is assigned first, so the bindings created by InitializeComponent
            // already see it.
            InitializeComponent();
        }

        async void CancelAll()
        {

            if (await DisplayAlert("Are you sure?", "Cancel all current customer check-in", "YES", "NO"))
            {
                PrinozoApi<string> api = new PrinozoApi<string>();
                try
                {
                    IsBusy = true;
                    string res = await api.DeleteAsync("Signins");
                    await DisplayAlert(res, "", "DONE");
                    // The page returns to the root only after the API reply has been shown.
                    if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopToRootAsync();

                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error: " + ex.Message, "", "DONE");
                }
                finally
                {
                    // Cleared in finally, so the busy state ends whether the delete succeeded or
                    // threw.
                    IsBusy = false;
                }
            }
            
        }


        async Task DoServing()
        {
            // Passes the check-in currently selected in the view model to the serving page.
            await Navigation.PushAsync(new TechServingPage(vm.SelectedCheckIn));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Skips loading when nothing more can be loaded or a load is already running, so
            // returning to the page does not start a second load.
            if (vm == null || !vm.CanLoadMore || vm.IsBusy)
                return;

            vm.LoadItemsCommand.Execute(null);
        }

        async void BackBtn_Clicked(object sender, EventArgs e)
        {
                        
            if (_viewOnly)
            {
                await Navigation.PopModalAsync();
            } else
            {
                await Navigation.PopAsync();
            }
        }
    }
}
