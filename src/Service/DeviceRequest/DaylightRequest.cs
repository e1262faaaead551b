/*
 * Builds a DVCGMP3_BATCH_CLOSE_REQ device request whose only parameter is the bank code, written
 * to the AcquirerId tag.
 */
using static PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class DaylightRequest : Request
    {
        private readonly byte[] _bankCode;

        public DaylightRequest(byte[] bankCode) : base(DVCGMP3_BATCH_CLOSE_REQ)
        {
            _bankCode = bankCode;
        }

        protected override void AssignParams()
        {
            TagInfo[AcquirerId].MsgRenew(_bankCode);
        }
    }
}
