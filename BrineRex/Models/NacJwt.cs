/*
 * SQLite-stored record pairing a token and refresh token with an expiry DateTime.
 */
using System;
using SQLite;

namespace BrineRex.Models
{
    public class NacJwt
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string token { get; set; }
        public string refreshToken { get; set; }
        public DateTime utcexp { get; set; }
    }
}
