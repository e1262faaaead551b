/*
 * Builds the payment device request from the order values in WebTransaction.PaymentValues, which
 * GetInvoiceAmount fills. Acquirer, transaction type and amount are always written, then either an
 * instalment count or a sequence number, depending on the payment type.
 */
using PelviNix.MainWindow;
using static PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class PayRequest : Request
    {
        private readonly byte[] _bankCode;
        private readonly WebTransaction _webTransaction;

        public PayRequest(byte[] bankCode, WebTransaction webTransaction) : base(Dvcgmp3PayReq)
        {
            _bankCode = bankCode;
            _webTransaction = webTransaction;
        }

        protected override void AssignParams()
        {
            var values = _webTransaction.PaymentValues;
            TagInfo[AcquirerId].MsgRenew(_bankCode);
            TagInfo[TrxType].MsgRenew(values.PaymentType);
            // With true,false GetEditHex zero-fills the text on the left; in RequestTests "1250"
            // at length 6 becomes "000000001250". An empty amount stays empty.
            TagInfo[Amount].MsgRenew(PosMessageUtility.GetEditHex(values.Amount, tagMNGR_AMOUNT_LEN, true, false));
            // InsCount is written only for islemTaksitliSatis, and TrnSeqNo only for islemIptal,
            // where SeqNo names the sale being cancelled.
            if (values.PaymentType == islemTaksitliSatis)
                TagInfo[InsCount].MsgRenew(PosMessageUtility.GetEditHex(values.InsCount, tagMNGR_INS_COUNT_LEN, true, false));
            if (values.PaymentType == islemIptal)
                TagInfo[TrnSeqNo].MsgRenew(PosMessageUtility.GetEditHex(values.SeqNo, tagMNGR_TRN_SEQ_NO_LEN, true, false));
        }
    }
}
