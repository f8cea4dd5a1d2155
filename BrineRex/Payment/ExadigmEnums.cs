namespace BrineRex.Payment
{
    // Fields of the Exadigm JSON packets (ExadigmTransactionRequest/Response and the batch
    // statement report). The numbers the terminal expects are not shown by the code.

    public enum ExadigmRequestID
    {
        DisplayMainMenu,
        PerformAuthorizationRequest,
        PerformCreditSale,
        PerformSettlement,
        ReportBatchSummary
    }

    public enum ExadigmTransactionType
    {
        AddTip,
        CreditReturn,
        CreditSale,
        DebitSale,
        EBTFoodReturn,
        Postauthorization,
        Preauthorization,
        VoidTRNID
    }

    public enum ExadigmReceiptCount
    {
        DoNotPrint,
        PrintMerchant,
        PrintMerchantAndCustomer,
        PromtForReceiptToPrint
    }

    public enum ExadigmInputFlag
    {
        DoNotPromptForInput,
        PromptForInput
    }

    public enum ExadigmTaxFlag
    {
        TaxIncluded
    }

    public enum ExadigmTipFlag
    {
        DoNotDisplayTipAmount
    }

    public enum ExadigmReportLevel
    {
        Summary
    }

    public enum ExadimSignatureCaptureFlag
    {
        Capture
    }

    /// <summary>
    /// Its name becomes CmdStatus, and callers count a status containing "APPROV" as approved.
    /// </summary>
    public enum ExadigmResultCode
    {
        Approved
    }

    /// <summary>
    /// Its name becomes the transaction's EntryMethod.
    /// </summary>
    public enum ExadigmCardDataEntry
    {
    }

    /// <summary>
    /// Its name is the inputType of a terminal input request.
    /// </summary>
    public enum InputType
    {
        C
    }
}
