/*
 * Sends text to a customer-facing display through the platform print service, either as two plain
 * strings or as a VFDdata object serialized to JSON. Each call resolves the service again and does
 * nothing if none is registered.
 */
using BrineRex.Interfaces;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
    public class VFDService
    {
   

        public static void Print(String topText, String bottomText)
        {
            var printSrv = DependencyService.Get<IPrintService>();
            if (printSrv != null) printSrv.PrintVFD(topText, bottomText);
           
        }


        public static void PrintViceLCD(VFDdata data)
        {
            var printSrv = DependencyService.Get<IPrintService>();
            if (printSrv != null)
            {
                // The data is sent as indented JSON with null properties left out, which is the
                // JsonHelpers serializer's format.
                var jsonConvert = new JsonHelpers<VFDdata>();
                printSrv.PrintViceVFD(jsonConvert.JsonSerializer(data));
            }
        }
    }
}
