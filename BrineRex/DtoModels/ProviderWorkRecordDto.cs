/*
 * Records one work period for a provider and derives display values from it: an end time that
 * shows only when it has been set, and the working time in hours.
 */
using System;
using System.ComponentModel;

namespace BrineRex.DtoModels
{
    public class ProviderWorkRecordDto : INotifyPropertyChanged
    {
        public ProviderWorkRecordDto()
        {

        }


        public long Id { get; set; }
        public long ProviderId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public bool IsSupervisor { get; set; }

        public string DisplayedEndtime
        {
            get
            {
                // Any year of 1900 or earlier counts as unset, so the default DateTime, whose year
                // is 1, shows as an empty string instead of a date.
                if (EndTime.Year > 1900)
                    return EndTime.ToString();
                else
                    return string.Empty;
            }
      }

        public bool Active { get; set; }
        public string PassCode { get; set; }

        public TimeSpan WorkingTime { get; set; }

        public decimal WorkingTimeInHours
        {
            get
            {
                // Rounds the total hours to two places using the default round-to-even rule, so 1
                // hour 20 minutes gives 1.33.
                return Math.Round((decimal) WorkingTime.TotalHours,2);
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null) return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
