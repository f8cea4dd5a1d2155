/*
 * SQLite row pairing a table name with JSON text under an auto-incremented key.
 */
namespace BrineRex.Models
{
    public class SqliteTable
    {
        [SQLite.PrimaryKey,SQLite.AutoIncrement]    
        public int ID { get; set; }
        public string TableName { get; set; }
        public string JsonStringProperty {get; set; }
    }
}
