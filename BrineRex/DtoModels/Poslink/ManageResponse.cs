/*
 * Receives a manage result as text only: every property is a string, so numeric items such as
 * LinesPerScreen or CharsPerLine must be parsed before use, and any property that is not filled
 * stays null.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class ManageResponse
    {
        /// <summary>
        /// As in the other response classes, ResultCode and resultCode, and also ResultTxt and
        /// resultTxt, are separate properties that differ only in case, so code that reads a result
        /// must check the spelling that was actually filled.
        /// </summary>
        public string ResultCode { get; set; }
        public string resultCode { get; set; }
        public string ResultTxt { get; set; }
        public string resultTxt { get; set; }
        public string SN { get; set; }
        /// <summary>
        /// VarValue through VarValue4 match by name the five VarName entries of ManageRequest.
        /// </summary>
        public string VarValue { get; set; }
        public string VarValue1 { get; set; }
        public string VarValue2 { get; set; }
        public string VarValue3 { get; set; }
        public string VarValue4 { get; set; }
        public string ButtonNum { get; set; }
        public string SigFileName { get; set; }
        public string PinBlock { get; set; }
        public string KSN { get; set; }
        public string EntryMode { get; set; }
        public string Track1Data { get; set; }
        public string Track2Data { get; set; }
        public string Track3Data { get; set; }
        public string PAN { get; set; }
        public string MaskedPAN { get; set; }
        public string ExpiryDate { get; set; }
        public string QRCode { get; set; }
        public string Text { get; set; }
        public string EMVData { get; set; }
        public string ExtData { get; set; }
        public string AuthorizationResult { get; set; }
        public string SignatureFlag { get; set; }
        public string TagList { get; set; }
        public string ModelName { get; set; }
        public string PrimaryFirmVersion { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// LinesPerScreen and CharsPerLine hold numbers as text, so "20" must be parsed to 20
        /// before it can be used to size anything.
        /// </summary>
        public string LinesPerScreen { get; set; }
        public string CharsPerLine { get; set; }
        public string Status { get; set; }
        public string BarcodeType { get; set; }
        public string BarcodeData { get; set; }
        public string EncryptionTransmissionBlock { get; set; }
        public string PinBypassStatus { get; set; }
        public string CVVCode { get; set; }
        public string ZipCode { get; set; }
        public string CardHolderName { get; set; }
        public string ServiceCode { get; set; }
        public string ContactlessTransactionPath { get; set; }
        public string OnlinePINFlag { get; set; }
        public string SignStatus { get; set; }
        public string LabelSelected { get; set; }
    }
}
