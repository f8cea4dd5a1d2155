// Stand-in for ZXing.Net.Mobile's scanning options (ZXing.Mobile): the one option BrineRex sets.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool UseFrontCameraIfAvailable { get; set; }
    }
}
