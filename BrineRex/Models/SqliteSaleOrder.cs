/*
 * SQLite row for a sale order, with an auto-incremented integer key, queryable order columns and a
 * JSON text column.
 */
using System;
using SQLite;

namespace BrineRex.Models
{
    public class SqliteSaleOrder 
    {
        [PrimaryKey,AutoIncrement]
        public int ID { get; set; }
        public string OrderNumber { get; set; }
        public string DeviceId { get; set; }
        public SqliteOrderStatus OrderStatus { get; set; }
        public DateTime OrderDate { get; set; }
        public Boolean IsPosted { get; set; }
        public String JsonStringProperty {get; set; }
    }
}
