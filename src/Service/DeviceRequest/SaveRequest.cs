/*
 * Builds the save request from the device's pay response. It reads that response into a new buffer
 * and copies out its TrnSeqNo, BatchNo and StanNo tags. It then adds the bank code and the payment
 * type.
 */
using static PelviNix.Models.TagType;
using static PelviNix.MainWindow.MainWindowViewModel;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class SaveRequest : Request
    {
        private readonly byte[] _bankCode;
        private readonly WebTransaction _webTransaction;
        private readonly MainWindow.MainWindowViewModel _vm;

        public SaveRequest(byte[] bankCode, WebTransaction webTransaction, MainWindow.MainWindowViewModel vm) : base(DVCGMP3_SAVE_REQ)
        {
            _bankCode = bankCode;
            _webTransaction = webTransaction;
            _vm = vm;
        }

        protected override void AssignParams()
        {
            
            var result = _vm.LogData(PrepareData(Dvcgmp3PayResp, out var data));
            // The buffer from the base constructor is freed before Data is replaced. The tags are
            // then attached to the pay-response buffer, and Send frees that buffer instead.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(Data.Data);
            Data = data;
            
            TagInfo[TrnSeqNo].MsgRenew(FindTag(result, "DF 82 08", true));
            TagInfo[BatchNo].MsgRenew(FindTag(result, "DF EE 0A", true));
            TagInfo[StanNo].MsgRenew(FindTag(result, "DF EE 0B", true));
            TagInfo[AcquirerId].MsgRenew(_bankCode);
            TagInfo[TrxType].MsgRenew(_webTransaction.PaymentValues.PaymentType);
        }
    }
}
