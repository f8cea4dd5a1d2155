/*
 * Service provider as shown in a provider list, with sign-in state, job count, sales, pay rates
 * and a display color. NameJob and StatusColor build display text and a status color from those
 * fields. BackgroundColor picks an entry from TechColors by ColorId, and the constructor fills
 * TechColors anew for every instance. NameJob reads the static App.DisplayTechSaleAmount on each
 * access, so changing that setting changes the text without touching the object.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class ProviderDto : INotifyPropertyChanged
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameJob
        {
            get
            {
                if (JobCount > 0)
                    return App.DisplayTechSaleAmount ? string.Format("{0}\n{1}T\n{2:c}", Name, JobCount, SaleAmount) : string.Format("{0}\n{1}T", Name, JobCount);
                // Without jobs only the name shows, and a null name becomes empty.
                return Name ?? "";
            }
        }
        public string Phone { get; set; }
        public bool Active { get; set; }
        public string WorkingDays { get; set; }
        public bool SignedIn { get; set; }
        public DateTime LastSignedInTime { get; set; }
        public int JobCount { get; set; }
        public decimal SaleAmount { get; set; }
        public decimal CommissionRate { get; set; }
        public decimal TaxableCashPaymentRate { get; set; }
        public string PassCode { get; set; }
        public string NotificationKey { get; set; }
        public double WorkHours { get; set; }
        public bool IsTardy { get; set; }
        public string StatusColor
        {
            // Tardy providers get the first color string; all others get the second.
            get { return IsTardy ? "#993300" : "#fff"; }
        }

        public int ColorId { get; set; }
        /// <summary>
        /// Public array, so callers can read or replace the palette; the constructor sets 42
        /// entries.
        /// </summary>
        public string[] TechColors;

        public string BackgroundColor
        {
            get
            {
                // Only ids 0 to 33 index the palette. Any other id, such as -1 or 40, falls back
                // to entry 0 even though the array holds 42 entries.
                return ColorId >= 0 && ColorId <= 33 ? TechColors[ColorId] : TechColors[0];
            }
        }

        public ProviderDto()
        {
            TechColors = new string[42];//http://flatuicolorpicker.com/lively-style/
            TechColors[0] = "#1e8baa";
            TechColors[1] = "#67221b";
            TechColors[2] = "#382903";
            TechColors[3] = "#002627";
            TechColors[4] = "#3477db";
            TechColors[5] = "#2c3e50";
            TechColors[6] = "#e26a6a";
            TechColors[7] = "#9a12b3";
            TechColors[8] = "#638bb3";
            TechColors[9] = "#00a4a6";
            TechColors[10] = "#3498db";
            TechColors[11] = "#6d8891";
            TechColors[12] = "#008080";
            TechColors[13] = "#005051";
            TechColors[14] = "#0000e0";
            TechColors[15] = "#9370db";
            TechColors[16] = "#9b59b6";
            TechColors[17] = "#db0a5b";
            TechColors[18] = "#939393";
            TechColors[19] = "#4b6a88";
            TechColors[20] = "#2e343b";
            TechColors[21] = "#634806";
            TechColors[22] = "#726012";
            TechColors[23] = "#2a2a22";
            TechColors[24] = "#ff4500";
            TechColors[25] = "#aa5535";
            TechColors[26] = "#553529";
            TechColors[27] = "#4b6a88";
            TechColors[28] = "#00a4a6";
            TechColors[29] = "#336e7b";
            TechColors[30] = "#3455db";
            TechColors[31] = "#2a5547";
            TechColors[32] = "#d50000";
            TechColors[33] = "#B31B1B";
            TechColors[34] = "#BE3D70";
            TechColors[35] = "#6D0909";
            TechColors[36] = "#59096E";
            TechColors[37] = "#16149F";
            TechColors[38] = "#2E6FE6";
            TechColors[39] = "#114D6B";
            TechColors[40] = "#116B6B";
            TechColors[41] = "#116B38";
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
