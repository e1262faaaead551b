/*
 * Builds a Dvcgmp3ConfigReq device request whose AssignParams writes the bank code bytes into the
 * AcquirerId tag and the req text into the EcrOptions tag.
 */
using static PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public class ConfigRequest : Request
    {
        private readonly byte[] _bankCode;
        private readonly string _req;

        public ConfigRequest(byte[] bankCode, string req) : base(Dvcgmp3ConfigReq)
        {
            _bankCode = bankCode;
            _req = req;
        }

        protected override void AssignParams()
        {
            TagInfo[AcquirerId].MsgRenew(_bankCode);
            TagInfo[EcrOptions].MsgRenew(_req);
        }
    }
}
