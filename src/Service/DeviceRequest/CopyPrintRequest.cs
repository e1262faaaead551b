/*
 * Builds a DVCGMP3_COPY_PRINT_REQ device request that names the acquirer by bank code and the slip
 * to copy by the sequence number held in the WebTransaction's PaymentValues.
 */
using PelviNix.MainWindow;
using static PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class CopyPrintRequest : Request
    {
        private readonly byte[] _bankCode;
        private readonly WebTransaction _webTransaction;

        public CopyPrintRequest(byte[] bankCode, WebTransaction webTransaction) : base(DVCGMP3_COPY_PRINT_REQ)
        {
            _bankCode = bankCode;
            _webTransaction = webTransaction;
        }

        protected override void AssignParams()
        {
            TagInfo[AcquirerId].MsgRenew(_bankCode);
            // SeqNo is read when AssignParams runs, not in the constructor, so PaymentValues must
            // already hold it (GetInvoiceAmount fills it from the order's seqNo).
            TagInfo[TrnSeqNo].MsgRenew(PosMessageUtility.GetEditHex(_webTransaction.PaymentValues.SeqNo, tagMNGR_TRN_SEQ_NO_LEN, true, false));
        }
    }
}
