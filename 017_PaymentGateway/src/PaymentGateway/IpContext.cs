/*
 * Extends SlotTable with an IP address buffer, which ClearAll empties before running the base
 * class clear.
 */
using nsoftware.InPay;

namespace PaymentGateway {
    internal sealed class IpContext : SlotTable {
        private TextBuffer ipAddress = new TextBuffer();

        public IpContext() {
        }

        public string GetIpAddress() {
            return ipAddress.K();
        }

        public int SetIpAddress(string value) {
            return ipAddress.P(value);
        }

        public override int ClearAll() {
            ipAddress.a();

            return base.ClearAll();
        }
    }
}
