/*
 * Carries the parameters of a manage request in one flat class. TransType, EDCType, Trans, Upload
 * and TimeOut are ints that default to 0, and every other property is a string that stays null
 * until set. No property checks or converts its value, so numeric, flag and date text must already
 * be in the form the receiver expects.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class ManageRequest
    {
        /// <summary>
        /// TransType and EDCType are the int codes this class shares by name with BatchRequest and
        /// ReportRequest.
        /// </summary>
        public int TransType { get; set; }
        public int EDCType { get; set; }
        public int Trans { get; set; }

        /// <summary>
        /// VarName and VarValue, plain and with suffixes 1 to 4, form five name and value pairs,
        /// and ManageResponse has VarValue through VarValue4 under the same names.
        /// </summary>
        public string VarName { get; set; }
        public string VarValue { get; set; }
        public string VarName1 { get; set; }
        public string VarValue1 { get; set; }
        public string VarName2 { get; set; }
        public string VarValue2 { get; set; }
        public string VarName3 { get; set; }
        public string VarValue3 { get; set; }
        public string VarName4 { get; set; }
        public string VarValue4 { get; set; }
        /// <summary>
        /// Title and Button1 to Button4 are separate strings, so a button that is not used is just
        /// left null.
        /// </summary>
        public string Title { get; set; }
        public string Button1 { get; set; }
        public string Button2 { get; set; }
        public string Button3 { get; set; }
        public string Button4 { get; set; }
        public string DisplayMessage { get; set; }
        public string DisplayMessage2 { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string W { get; set; }
        public string H { get; set; }
        public string ImagePath { get; set; }
        public string ImageName { get; set; }
        /// <summary>
        /// Upload is an int rather than a string, so a request that never sets it carries 0.
        /// </summary>
        public int Upload { get; set; }
        public string HRefNum { get; set; }
        /// <summary>
        /// TimeOut is an int, unlike ThankYouTimeOut below, which is held as text.
        /// </summary>
        public int TimeOut { get; set; }
        public string ThankYouTitle { get; set; }
        public string ThankYouMessage1 { get; set; }
        public string ThankYouMessage2 { get; set; }
        public string ThankYouTimeOut { get; set; }
        /// <summary>
        /// The fields from AccountNumber down to MAXAccountLength are all text, including lengths
        /// and flags, so a minimum length of 4 is set as "4" and not as 4.
        /// </summary>
        public string AccountNumber { get; set; }
        public string EncryptionType { get; set; }
        public string KeySlot { get; set; }
        public string PinMinLength { get; set; }
        public string PinMaxLength { get; set; }
        public string NullPinFlag { get; set; }
        public string PinAlgorithm { get; set; }
        public string MagneticSwipeEntryFlag { get; set; }
        public string ManualEntryFlag { get; set; }
        public string ContactlessEntryFlag { get; set; }
        public string ContactEMVEntryFlag { get; set; }
        public string ScannerEntryFlag { get; set; }
        public string FrontCameraFlag { get; set; }
        public string RearCameraFlag { get; set; }
        public string ExpiryDatePrompt { get; set; }
        public string EncryptionFlag { get; set; }
        public string MINAccountLength { get; set; }
        public string MAXAccountLength { get; set; }
        public string InputType { get; set; }
        public string DefaultValue { get; set; }
        public string MINLength { get; set; }
        public string MAXLength { get; set; }
        public string FileName { get; set; }
        public string SigSavePath { get; set; }
        /// <summary>
        /// Amount, CashBackAmt, SurchargeAmt, TipAmt and TaxAmt are strings, so money must be
        /// rounded and formatted before it is assigned, not here.
        /// </summary>
        public string Amount { get; set; }
        public string CashBackAmt { get; set; }
        public string SurchargeAmt { get; set; }
        public string TipAmt { get; set; }
        public string TaxAmt { get; set; }
        public string CurrencyCode { get; set; }
        public string CountryCode { get; set; }
        public string MerchantDecision { get; set; }
        public string ExtData { get; set; }
        public string OnlineAuthorizationResult { get; set; }
        public string ResponseCode { get; set; }
        public string AuthorizationCode { get; set; }
        public string IssuerAuthenticationData { get; set; }
        public string IssuerScript1 { get; set; }
        public string IssuerScript2 { get; set; }
        public string Message1 { get; set; }
        public string Message2 { get; set; }
        public string TLVType { get; set; }
        public string TagList { get; set; }
        public string EMVData { get; set; }
        /// <summary>
        /// The SAF settings, including dates, day counts and ceiling amounts, are all free text and
        /// are not parsed at this level.
        /// </summary>
        public string SAFMode { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public string DurationInDays { get; set; }
        public string MaxNumber { get; set; }
        public string TotalCeilingAmount { get; set; }
        public string CeilingAmountPerCardType { get; set; }
        public string HALOPerCardType { get; set; }
        public string SAFUploadMode { get; set; }
        public string AutoUploadIntervalTime { get; set; }
        public string DeleteSAFConfirmation { get; set; }
        /// <summary>
        /// ButtonColor1 to 3 pair by suffix with ButtonKey1 to 3, giving three button slots
        /// alongside the four Button strings above.
        /// </summary>
        public string ButtonColor1 { get; set; }
        public string ButtonColor2 { get; set; }
        public string ButtonColor3 { get; set; }
        public string Text { get; set; }
        public string ButtonKey1 { get; set; }
        public string ButtonKey2 { get; set; }
        public string ButtonKey3 { get; set; }
        public string EnableHardKey { get; set; }
        public string HardKeyList { get; set; }
        /// <summary>
        /// Receipt and print fields, including PrintCopy and TopDown, are also text, and nothing
        /// here limits them to numeric or yes/no values.
        /// </summary>
        public string LastReceipt { get; set; }
        public string RefNum { get; set; }
        public string ECRRefNum { get; set; }
        public string PrintCopy { get; set; }
        public string PrintData { get; set; }
        public string TopDown { get; set; }
        public string TaxLine { get; set; }
        public string TotalLine { get; set; }
        public string ImageDescription { get; set; }
        public string ItemData { get; set; }
        public string EmvKernelConfigurationSelection { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionTime { get; set; }
        public string CurrencyExponent { get; set; }
        public string CVVPrompt { get; set; }
        public string ZipCodePrompt { get; set; }
        public string FallbackSwipeEntryFlag { get; set; }
        public string MerchantCategoryCode { get; set; }
        public string SignatureBox { get; set; }
        /// <summary>
        /// Label1 to Label4 each pair with the LabelNProperty string that has the same number.
        /// </summary>
        public string Label1 { get; set; }
        public string Label2 { get; set; }
        public string Label3 { get; set; }
        public string Label4 { get; set; }
        public string Label1Property { get; set; }
        public string Label2Property { get; set; }
        public string Label3Property { get; set; }
        public string Label4Property { get; set; }
        public string ButtonType { get; set; }
    }
}
