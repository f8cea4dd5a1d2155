using SQLite;

namespace BrineRex.Models
{
    /// <summary>
    /// Holds the whole user list as one JSON string.
    /// </summary>
    public class SqliteDeviceUserList
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        

        public string JsonStringProperty { get; set; }
    }
}
