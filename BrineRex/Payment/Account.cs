/*
 * Holds one account number as a string property, null until set.
 */
namespace BrineRex.Payment
{
    public class Account
    {
        public Account()
        { }

        public string AcctNo { get; set; }
    }
}
