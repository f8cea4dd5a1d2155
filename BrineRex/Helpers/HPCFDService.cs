/*
 * Passes receipt data and a return-to-main-screen request to the platform print service. Both
 * calls do nothing when no IPrintService is registered.
 */
using BrineRex.Interfaces;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
    public  class HPCFDService
    {
        /// <summary>
        /// Resolved once, when the class is first used, so a print service registered after that
        /// point is never picked up here.
        /// </summary>
        private static readonly IPrintService printSrv = DependencyService.Get<IPrintService>();

        public static void  PrintHPCDF(HPCFDdata data)
        {
            if (printSrv != null)
            {
                // Writes the current business name into the caller's data object before it is
                // printed.
                data.CompanyName = App.BusinessName;
                printSrv.PrintHPCFD(data);
            }
        }

        public static void BackToMainScreen()
        {
            if (printSrv != null)
            {
                printSrv.BackToMainScreen();
            }
        }
    }
}
