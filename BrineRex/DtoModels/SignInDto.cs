using System;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// A customer check-in ("signins"). Status moves on as the visit goes, e.g. "Serving",
    /// "Complete" or "Cancelled".
    /// </summary>
    public class SignInDto
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }
        public string Phone { get; set; }
        public string EmailAddress { get; set; }
        public string Request { get; set; }
        public bool IsAppointment { get; set; }
        public DateTime SignInTime { get; set; }
        public string Status { get; set; }
        public long ProviderId { get; set; }
        public string ProviderName { get; set; }
        public decimal CurrentRewardPoints { get; set; }
        /// <summary>
        /// Time since SignInTime as hours and minutes, e.g. "1:05".
        /// </summary>
        public string ElapsedTimeText
        {
            get
            {
                var elapsed = DateTime.Now - SignInTime;
                return string.Format("{0}:{1:00}", (int)elapsed.TotalHours, elapsed.Minutes);
            }
        }
        /// <summary>
        /// Check-ins being served stand out from the ones still waiting.
        /// </summary>
        public string BackgroundColor
        {
            get { return Status == "Serving" ? "#2c3e50" : "#1e8baa"; }
        }
    }
}
