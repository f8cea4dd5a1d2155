/*
 * Holds two bindable strings for a passcode modal: a version label built once in the constructor
 * from a platform service, and the passcode text, both stored through SetProperty.
 */
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex
{
    internal class RolePassCodeModalViewModel: BaseViewModel
    {
        private IDeviceInfo deviceInfo;
        private string appVersion;
        private string passCodeText;
        public RolePassCodeModalViewModel()
        {
            // Resolved through the Xamarin.Forms dependency service, so an implementation must be
            // registered before this view model is created.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // Set through the property rather than the field, so it goes through SetProperty.
            AppVersion = "Powered by PRINOZO® v" + deviceInfo.GetExecutingAssemblyVersion();
        }
        public string AppVersion
        {
            get => appVersion;
            set => SetProperty(ref appVersion, value);
        }
        public string PassCodeText
        {
            get => passCodeText;
            set => SetProperty(ref passCodeText, value);
        }
    }
}
