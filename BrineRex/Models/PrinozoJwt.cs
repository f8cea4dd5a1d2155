/*
 * SQLite row with an auto-incremented ID, a token, refresh token and expiry DateTime.
 */
using System;
using SQLite;

namespace BrineRex.Models
{
    public class PrinozoJwt
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string token { get; set; }
        public string refreshToken { get; set; }
        public DateTime utcexp { get; set; }
    }
}
