/*
 * Holds one log entry: a time, a cash register name and free-text notes.
 */
using System;

namespace BrineRex.Payment
{
    public class UserLogDto
    {
        public DateTime Time { get; set; }
        public string CashRegisterName { get; set; }
        public string Notes { get; set; }
    }
}
