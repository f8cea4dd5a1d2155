/*
 * Holds the bindable state for a pass code screen: a version label built once in the constructor
 * from the platform device-info service, and the pass code text the view edits, both stored
 * through the base class's SetProperty.
 */
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex
{
    public class RolePassCodeViewModel : BaseViewModel
    {
        private IDeviceInfo deviceInfo;
        private string appVersion;
        private string passCodeText;

        public RolePassCodeViewModel()
        {
            // Resolved here because the constructor needs it right away to build the version
            // label.
            this.deviceInfo = DependencyService.Get<IDeviceInfo>();
            AppVersion = "Powered by PRINOZO® v" + this.deviceInfo.GetExecutingAssemblyVersion();
        }

        public string AppVersion
        {
            set { SetProperty(ref this.appVersion, value); }
            get { return this.appVersion; }
        }

        public string PassCodeText
        {
            get
            {
                return this.passCodeText;
            }

            set
            {
                SetProperty(ref this.passCodeText, value);
            }
        }
    }
}
