/*
 * Stores an access token, refresh token and UTC expiry as one auto-numbered SQLite row.
 */
using System;
using SQLite;

namespace BrineRex.Models
{
    public class Jwt
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string token { get; set; }
        public string refreshToken { get; set; }
        public DateTime utcexp { get; set; }
    }
}
