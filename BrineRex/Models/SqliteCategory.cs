using SQLite;

namespace BrineRex.Models
{
    /// <summary>
    /// A category row whose full data lives in JsonStringProperty.
    /// </summary>
    public class SqliteCategory
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        
        public string CategoryName { get; set; }

        public string JsonStringProperty { get; set; }
    }
}
