using System;

namespace BrineRex.Droid.Helpers
{
    /// <summary>
    /// For return poslink request result.
    /// </summary>
    public class PoslinkResult : EventArgs
    {
        /// <summary>
        /// Raw reply text from the payment app. An empty or whitespace reply cancels the pending
        /// request.
        /// </summary>
        public string ResultString { get; set; }
    }
}
