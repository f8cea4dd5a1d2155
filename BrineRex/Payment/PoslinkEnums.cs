namespace BrineRex.Payment
{
    // POSLink codes that Poslink puts into the int fields of its PAYMENT, MANAGE, BATCH and
    // REPORT requests. The entry modes are the terminal's codes, as PaxTerminal parses them (0
    // manual ... 5 chip fallback swipe) and as Poslink labels them; the other numbers are not
    // shown by the code.

    public enum EnumTransType
    {
        TRANS_TYPE_SALE,
        TRANS_TYPE_RETURN,
        TRANS_TYPE_AUTH,
        TRANS_TYPE_FORCE,
        TRANS_TYPE_VOID,
        TRANS_TYPE_ADJUST,
        TRANS_TYPE_CLOSE,
        TRANS_TYPE_REPORT,
        TRANS_TYPE_PRINT,
        TRANS_TYPE_DISPLAYMESSAGE,
        TRANS_TYPE_CASHDRAWER,
        TRANS_TYPE_UPLOAD
    }

    public enum EnumTenderType
    {
        TENDER_TYPE_CREDIT,
        TENDER_TYPE_DEBIT
    }

    public enum EnumEntryMode
    {
        EMV_CONTACT_READER = 0,
        MAGSWIPE_READER = 1,
        EMV_CONTACTLESS_READER = 2,
        MANUAL_KEY = 3,
        EMV_CONTACT_MAGSWIPE = 4,
        EMV_CONTACT_MAGSWIPE_FAILBACK = 5
    }

    public enum EnumCardType
    {
        ALL
    }

    public enum EnumEDCType
    {
        EDC_TYPE_ALL
    }

    public enum EnumUpload
    {
        UPLOAD_SIGNATURE
    }
}
