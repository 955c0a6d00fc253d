/*
 * Queues (connection ID, value, extra) triples in three parallel lists and later replays them in
 * order through OAuthClient.ListenAsync. Enqueue marks the batch pending; FlushAsync puts it back
 * to idle before sending, and it clears the lists and resets the handle even when a send throws.
 */
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
    internal class RequestBatch {
        private const int
            StateIdle = 0,
            StatePending = 1;

        private OAuthClient _server;

        private object _handle;

        private int _state;

        private ObjectList _connectionIds = new ObjectList(); // Connection ID
        private ObjectList _values = new ObjectList(); // String value
        private ObjectList _extras = new ObjectList(); // extra parameters

        internal RequestBatch(OAuthClient server, object obj) {
            _server = server;
            _handle = obj;
        }

        internal async Task FlushAsync() {
            // The state is read and reset before any await, so flushing an idle batch sends
            // nothing but still resets the handle.
            int val = _state;
            _state = StateIdle;

            try {
            switch (val) {
                case StatePending: {
                        try {
                        // Count is re-read on each pass, so entries enqueued while a ListenAsync
                        // call is awaited go out in the same flush; after two Enqueue calls,
                        // ListenAsync runs twice in queue order.
                        for (int i = 0; i < _values.Count; ++i) {
                            await _server.ListenAsync(_connectionIds[i].ToString(), _values[i].ToString(), _extras[i].ToString()).ConfigureAwait(false);
                        }
                        } finally {
                        // If a send throws, the entries not yet sent are discarded along with the
                        // rest.
                        _values.Clear();
                        _extras.Clear();
                        _connectionIds.Clear();
                        }
                    } break;

                case StateIdle: {
                    } break;
            }
            } finally {
            NetworkHelpers.ResetHandle(_handle);
            }
        }

        internal bool IsIdle() {
            return (_state == StateIdle);
        }

        internal void Enqueue(string connID, string val, string extra) {
            _state = StatePending;

            _connectionIds.Add(connID);
            _values.Add(val);
            _extras.Add(extra);
        }
    }
}
