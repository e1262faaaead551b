/*
 * Mutable struct carrying the text fields of one payment, such as ids, card number, amount and
 * error details, plus two flags.
 */
namespace PelviNix.Models
{
    public struct PaymentValues
    {
        public string ErrorCode;
        public string ErrorDescription;
        public string StanNo;
        public string BatchNo;
        public string MerchantId;
        public string TerminalId;
        public string CardPan;
        public string AuthCode;
        public string RefNo;
        public string SlipDateTime;
        public string PaymentType;
        public string Amount;
        public string InsCount;
        public bool SlipType;
        public bool GunSonuIstek;
        public string Oturum;
        public string SeqNo;
        public string Version;
        
        /// <summary>
        /// Sets every string to "" and both flags to false. Because this is a struct, it clears
        /// only the copy it is called on.
        /// </summary>
        public void Clear() {
            StanNo = "";
            BatchNo = "";
            MerchantId = "";
            TerminalId = "";
            CardPan = "";
            AuthCode = "";
            RefNo = "";
            SlipDateTime = "";
            ErrorCode = "";
            ErrorDescription = "";
            PaymentType = "";
            Amount = "";
            InsCount = "";
            SlipType = false;
            GunSonuIstek = false;
            Oturum = "";
            SeqNo = "";
            Version = "";
        }
    }
}
