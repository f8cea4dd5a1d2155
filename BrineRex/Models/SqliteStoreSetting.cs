/*
 * SQLite row holding one JSON text value under an auto-incremented key.
 */
using System;
using SQLite;

namespace BrineRex.Models
{
    public class SqliteStoreSetting
    {
        [PrimaryKey,AutoIncrement]
        public int ID {get; set; }
        public String JsonStringProperty {get; set; }
    }
}
