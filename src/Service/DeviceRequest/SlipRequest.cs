/*
 * Builds a printout request carrying the bank code and the transaction sequence number found in
 * the given hex dump. If that tag is missing, FindTag returns "" and the tag stays unset.
 */
using static PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class SlipRequest : Request
    {
        private readonly byte[] _bankCode;
        private readonly string _data;

        public SlipRequest(byte[] bankCode, string data) : base(DVCGMP3_PRINTOUT_REQ)
        {
            _bankCode = bankCode;
            _data = data;
        }
        
        protected override void AssignParams()
        {
            TagInfo[TrnSeqNo].MsgRenew(FindTag(_data, "DF 82 08", true));
            TagInfo[AcquirerId].MsgRenew(_bankCode);

        }
    }
}
