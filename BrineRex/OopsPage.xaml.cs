/*
 * Shows an error page that appends one of two messages to the label's XAML text: no internet, or
 * the device needs activation, which also shows its identifier in upper case. A platform service
 * from DependencyService supplies that identifier and closes the app when the button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Interfaces;
using BrineRex.Helpers;


namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OopsPage : ContentPage
    {
        IDeviceInfo DeviceInfo;

        public OopsPage(bool internetFail)
        {
            DeviceInfo = DependencyService.Get<IDeviceInfo>();

            // This must run before MessageLabel is used, because it builds the label from XAML.
            InitializeComponent();

            if (internetFail)
            {
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += "** The device is not connected to the internet **";
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += Environment.NewLine;
            }
            else
            {
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += "** The device need to be activated/reactivated **";
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += Environment.NewLine;

                this.MessageLabel.Text += " Please contact Example Support.";
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += " (555) 010-0000 to activate the device";
                this.MessageLabel.Text += Environment.NewLine;
                this.MessageLabel.Text += Environment.NewLine;

                // If GetFormatted returns null, the ?. yields null and the line ends after "Device
                // ID: ".
                this.MessageLabel.Text += " Device ID: " + DeviceInfo.GetUniqueIdentifier().GetFormatted()?.ToUpper();
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Closing is left to the platform's IDeviceInfo implementation.
            DeviceInfo.CloseApp();
        }
    }
}
