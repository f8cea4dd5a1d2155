/*
 * Builds a transaction search whose constructor sets the window to today on the local clock, from
 * 00:00:01 through 23:59:00. Callers move or widen it by replacing Search or its dates.
 */
using System;


namespace BrineRex.Payment.Teamsable
{
    public class SearchRequest
    {
        public SearchRequest()
        {
            var current = new Search
            {    
                start_date = DateTime.Today.AddSeconds(1),
                end_date = DateTime.Today.AddHours(23).AddMinutes(59)
            };
            Search = current;
        }
        public Search Search { get; set; }
    }

    public class Search
    {
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }
}
