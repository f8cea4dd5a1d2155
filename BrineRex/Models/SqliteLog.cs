using System;
using SQLite;

namespace BrineRex.Models
{
    /// <summary>
    /// A local log entry, written by the payment code so that a log survives without the cloud.
    /// </summary>
    public class SqliteLog
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public DateTime Time { get; set; }

        public string LogContent { get; set; }
    }
}
