using System;

namespace BrineRex.Payment
{
    // Codes that fill the int fields of DisplayTransRequest. Only PaymentType.Card has a known
    // number (the request's PaymentType field: 1 cash, 2 credit); the others are not shown by
    // the code.

    public enum EDCType
    {
        CREDIT,
        Credit = CREDIT
    }

    public enum CardType
    {
        BLANK_CardType
    }

    public enum PaymentType
    {
        NeedSignature,
        Card = 2
    }

    public enum PaymentCardType
    {
        All
    }

    public enum PaymentEDCType
    {
        Credit
    }

    public enum PaymentHostTransType
    {
        Sale
    }

    public enum EDCGeneralType
    {
        Credit
    }

    public enum EDCTransType
    {
        Credit
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The enum member's number, for the int fields of the terminal requests.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
