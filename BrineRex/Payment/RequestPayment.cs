/*
 * Payment section of a terminal request. Like RequestAction it is a data contract, so the
 * TransactionType enum is sent only through the type string. Unset string fields are null and are
 * dropped by a serializer set to ignore nulls, but the decimal fields always carry a value, 0 when
 * unset.
 */
using System;
using System.Xml.Serialization;

namespace BrineRex.Payment
{
    [System.Runtime.Serialization.DataContract]
    public class RequestPayment
    {

        [System.Runtime.Serialization.DataMember]
        public string type
        {
            // Underscores in the enum name become spaces, so Sale is sent as "Sale" and a member
            // such as A_B as "A B".
            get { return this.TransactionType.ToString().Replace("_", " "); }
        }
        public TransactionType TransactionType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ticket_Id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string employee_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal amount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal tip_amount { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string transaction_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public decimal cash_tendered { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string auth_code { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string fcs_id { get; set; }

        /// <summary>
        /// Cash Back
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal cash_back { get; set; }

        /// <summary>
        /// FD Voucher Number
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string voucher_number { get; set; }

        /// <summary>
        /// FD Voucher Approval Code
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string voucher_approval_code { get; set; }
    }
}
