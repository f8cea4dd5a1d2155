/*
 * Guards navigation by role. The caller passes the page to open and a role name, then
 * passCodeEntry_Completed looks up the typed passcode and checks the matching role flag on the
 * user it finds. On success it pushes the destination page and removes this page from the stack;
 * every failure clears the entry and shows the same UNAUTHORIZED alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrineRex.Models;
using BrineRex.DtoModels;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RolePassCodePage : ContentPage
    {
        RolePassCodeViewModel vm;
        IDeviceInfo deviceInfo = DependencyService.Get<IDeviceInfo>();
        /// <summary>
        /// Pushed exactly as the caller built it once the passcode passes.
        /// </summary>
        private Page _destinationPage;
        /// <summary>
        /// Compared case-sensitively with "Supervisor", "Controller" and "Manager"; any other value
        /// rejects every passcode.
        /// </summary>
        private string _role;
        /// <summary>
        /// This page builds its own PrinozoDatabase and never calls InitDb on it. Lookups therefore
        /// rely on the dataManager field, which only InitDb assigns here.
        /// </summary>
        PrinozoDatabase sqliteDatabase = new PrinozoDatabase();

        public RolePassCodePage(Page destinationPage, string role)
        {
            vm = new RolePassCodeViewModel();
            // BindingContext is set before InitializeComponent so the bindings created from the
            // XAML already find vm.
            BindingContext = vm;

            InitializeComponent();

            _destinationPage = destinationPage;
            _role = role;

            // put focus to passcode
            passCodeEntry.Focus();
        }

        /// <summary>
        /// Every branch clears passCodeEntry, so each attempt starts from an empty entry, whether
        /// it succeeds, hits a wrong role or uses an unknown passcode.
        /// </summary>
        private async void passCodeEntry_Completed(object sender, EventArgs e)
        {
            DeviceUserDto dtoPasscode = await sqliteDatabase.GetDeviceUserByPassCode(vm.PassCodeText);
            if (dtoPasscode != null)
            {
                switch(_role)
                {
                    case "Supervisor":
                        // Only a flag that is exactly true passes; IsController and IsManager
                        // below follow the same rule.
                        if (dtoPasscode.IsSupervisor == true)
                        {
                            passCodeEntry.Text = string.Empty;
                            // push _destinationPage, then kill RolePassCodePage (removing the top page first lost the push)
                            await Navigation.PushAsync(_destinationPage);
                            Navigation.RemovePage(this);
                        }
                        else
                        {
                            passCodeEntry.Text = string.Empty;
                            await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        }

                        break;

                    case "Controller":
                        if (dtoPasscode.IsController == true)
                        {
                            passCodeEntry.Text = string.Empty;
                            // push _destinationPage, then kill RolePassCodePage (removing the top page first lost the push)
                            await Navigation.PushAsync(_destinationPage);
                            Navigation.RemovePage(this);
                        }
                        else
                        {
                            passCodeEntry.Text = string.Empty;
                            await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        }

                        break;

                    case "Manager":
                        if (dtoPasscode.IsManager == true)
                        {
                            passCodeEntry.Text = string.Empty;
                            // push _destinationPage, then kill RolePassCodePage (removing the top page first lost the push)
                            await Navigation.PushAsync(_destinationPage);
                            Navigation.RemovePage(this);
                        }
                        else
                        {
                            passCodeEntry.Text = string.Empty;
                            await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        }

                        break;

                    // A role outside the three cases fails even when the passcode belongs to a
                    // stored user.
                    default:
                        passCodeEntry.Text = string.Empty;
                        await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
                        break;

                 }
                
            }

            else
            {
                // Reached when no stored user has the typed passcode.
                passCodeEntry.Text = string.Empty;
                await DisplayAlert("UNAUTHORIZED", "Please try again", "OK");
            }

        }
    }
}
