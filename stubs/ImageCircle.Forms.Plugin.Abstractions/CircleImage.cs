// Stand-in for Xam.Plugins.Forms.ImageCircle: CircleImage is an Image that a device renderer clips to a
// circle; BrineRex sets only Image's own properties, and there is no drawing here.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
