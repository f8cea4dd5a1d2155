using SQLite;

namespace BrineRex.Models
{
    /// <summary>
    /// Holds the whole provider list as one JSON string.
    /// </summary>
    public class SqliteProviderList
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        

        public string JsonStringProperty { get; set; }
    }
}
