using SQLite;

namespace BrineRex.Models
{
    /// <summary>
    /// IsPosted is its own column, queryable without parsing JSON.
    /// </summary>
    public class SqlitePayment
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public bool IsPosted { get; set; }
        
        public string JsonStringProperty { get; set; }
    }
}
