// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage: there is no camera here, so the page shows only its
// overlay (the caller's, or the default top text) and a code is "read" when something (a test, the host)
// calls RaiseScanResult while the page is scanning (from Appearing until Disappearing or IsScanning = false).
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        readonly Label defaultOverlayTopText = new Label();

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = customOverlay ?? defaultOverlayTopText;
        }

        public string DefaultOverlayTopText
        {
            get => defaultOverlayTopText.Text;
            set => defaultOverlayTopText.Text = value;
        }

        public bool DefaultOverlayShowFlashButton { get; set; }

        public bool IsScanning { get; set; }

        /// <summary>No camera to focus.</summary>
        public void AutoFocus()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// What the camera does on a device: hands a read code to OnScanResult, only while scanning.
        /// Returns whether the result was delivered.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}
