/*
 * Shows a modal page that asks for a pass code and decides whether the device user may act in a
 * requested role. The constructor resets the shared App.TerminalUserRoleElevated to Unknown.
 * Completing the entry looks the code up in SQLite; if the matching user holds the flag for the
 * requested role, the status becomes Approved and the modal closes. Cancel sets Unapproved and
 * closes. Any other outcome clears the entry, shows an alert and keeps the modal open, with the
 * status left at Unknown.
 */
using System;
using BrineRex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Interfaces;
using BrineRex.DtoModels;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RolePassCodeModal : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; its PassCodeText is the code read when the entry
        /// completes.
        /// </summary>
        RolePassCodeModalViewModel vm;

        IDeviceInfo deviceInfo;
        /// <summary>
        /// Matched case-sensitively against "Supervisor", "Controller" and "Manager"; any other
        /// value rejects every code.
        /// </summary>
        private string _role;

        public RolePassCodeModal(string role)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();

            vm = new RolePassCodeModalViewModel();
            BindingContext = vm;

            InitializeComponent();

            _role = role;

            // Reset here so a result left by an earlier prompt never stands as this prompt's
            // outcome.
            App.TerminalUserRoleElevated = RoleControlEnums.Unknown;

            passCodeEntry.Focus();
        }

        async void passCodeEntry_Completed(object sender, EventArgs e)
        {
            // The lookup uses only the code; a null user counts as a failed attempt.
            var deviceUser = await SqliteHelpers.sqliteDatabase.GetDeviceUserByPassCode(vm.PassCodeText);

            if(deviceUser != null)
            {
                switch (_role)
                {
                    case "Supervisor":
                            // Only the flag for the requested role counts, so a manager's code is
                            // refused for a Supervisor prompt.
                            if(deviceUser.IsSupervisor)
                            {
                                App.TerminalUserRoleElevated = RoleControlEnums.Approved;

                                passCodeEntry.Text = string.Empty;

                                await Navigation.PopModalAsync();
                            } else
                            {
                                passCodeEntry.Text = string.Empty;

                                await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                            }

                        break;

                    case "Controller":

                        if (deviceUser.IsController)
                        {
                            App.TerminalUserRoleElevated = RoleControlEnums.Approved;

                            passCodeEntry.Text = string.Empty;

                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            passCodeEntry.Text = string.Empty;

                            await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        }

                        break;

                    case "Manager":
                        if(deviceUser.IsManager)
                        {
                            App.TerminalUserRoleElevated = RoleControlEnums.Approved;

                            passCodeEntry.Text = string.Empty;

                            await Navigation.PopModalAsync();
                        } else
                        {
                            passCodeEntry.Text = string.Empty;

                            await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        }
                        break;

                    default:
                        passCodeEntry.Text = string.Empty;

                        await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");

                        break;
                }
            } else
            {
                passCodeEntry.Text = string.Empty;

                await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
            }
        }

        async void cancelBtn_Clicked(object sender, EventArgs e)
        {
            // Unapproved marks an explicit cancel, so callers can tell it apart from the Unknown
            // set on open.
            App.TerminalUserRoleElevated = RoleControlEnums.Unapproved;

            await Navigation.PopModalAsync();
        }
    }
}
