/*
 * Writes a command that starts with the letter 'F' followed by a reason code string: 00 when no
 * reason is set, otherwise the result of IEl.QL. The level decides what follows. Level 3 adds a
 * three-digit length, the reason bytes and um.K; levels 1 and 2 add only um.K; level 0 stops after
 * the code.
 */
using System;

namespace ibe160C
{
    internal sealed class OftpEndSession
    {
        private int reasonCode;
        private String reasonText;
        public OftpEndSession()
        {
            Reset();
        }

        public void Reset()
        {
            reasonCode = 0;
            reasonText = "";
        }

        public void SetReasonCode(int status)
        {
            reasonCode = status;
        }

        public void SetReasonText(string reason)
        {
            reasonText = reason;
        }

        public void Write(OftpPacket pkt, int level)
        {
            String code = reasonCode == 0 ? "00" : IEl.QL(reasonCode);
            if (level == 3)
            {
                // A zero code sends an empty reason, so the length field is 000 and no reason
                // bytes follow.
                String reason = (reasonCode == 0) ? "" : IEl.T(reasonCode, reasonText);
                byte[] rbuf = Pb.Dw(reason);
                pkt.WriteString("F");
                pkt.WriteString(code);
                pkt.WriteNumber(rbuf.Length, 3, "ESID reson");
                pkt.Write(rbuf);
                pkt.Write(um.K);
            }
            else if (level == 0)
            {
                pkt.WriteString("F");
                pkt.WriteString(code);
            }
            else
            {
                pkt.WriteString("F");
                pkt.WriteString(code);
                pkt.Write(um.K);
            }
        }
    }
}
