namespace ibe160C {
    // Passes the errors of the S/MIME engine (tO) that an OFTP connection drives on to the
    // connection's error event.
    internal sealed class IEI : Kt {
        private readonly Ilt connection;

        public IEI(Ilt connection) {
            this.connection = connection;
        }

        public void ch(string name, string value, string detail) {
        }

        public void cY(string name, string value) {
        }

        public void FireError(int code, string description) {
            connection.FireError(code, description);
        }
    }
}
