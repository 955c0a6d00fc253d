/*
 * Lets callers subscribe to and unsubscribe from the server's request, connection, data and error
 * events without taking a lock. Every event accessor passes its own private backing field and the
 * caller's delegate to one of two generic helpers. Each helper builds a new invocation list and
 * publishes it with an atomic compare-and-swap, retrying when another thread changed the field
 * first. Because each update replaces the whole delegate rather than changing it in place, a
 * thread that has already read a field keeps a consistent list while other threads add or remove
 * handlers.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    using System.Threading;

    using sbx220w;

    public partial class Webdavserver : Component, IDisposable, Qwp, QOH, za {
        /// <summary>
        /// Appends value to the delegate stored in field, retrying until no other thread has
        /// replaced the field in between. Delegate.Combine treats a null operand as empty, so the
        /// first subscriber simply becomes the stored delegate. Combining the same handler twice
        /// makes it run twice. The casts through object let a type constrained only to class reach
        /// Delegate.Combine, and any T that is not a delegate type fails at the cast to Delegate.
        /// </summary>
        private static void CombineHandler<T>(ref T field, T value) where T : class {
            T current = field;
            T previous;
            do {
                previous = current;
                T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
                // CompareExchange stores combined only if field still holds previous, and it
                // returns whatever field held before the call. For example, field holds A and this
                // thread builds A+B, but another thread stores A+C in the meantime. The exchange
                // fails and returns A+C, so the next pass builds A+C+B instead of dropping C.
                current = Interlocked.CompareExchange(ref field, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Mirrors CombineHandler but removes value from the stored invocation list.
        /// Delegate.Remove drops only the last occurrence of value, so a handler added twice stays
        /// subscribed once after one removal. Removing a handler that was never added yields the
        /// same list, so the exchange succeeds on the first pass and the field keeps its value.
        /// Removing the only handler leaves null.
        /// </summary>
        private static void RemoveHandler<T>(ref T field, T value) where T : class {
            T current = field;
            T previous;
            do {
                previous = current;
                T reduced = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
                // Same retry rule as in CombineHandler: if the field has changed, the loop
                // rebuilds the reduced list from the newer value so that concurrent additions are
                // kept.
                current = Interlocked.CompareExchange(ref field, reduced, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Each event below pairs its add and remove accessors with a distinct backing field, so
        /// subscribing to one event never touches another event's list. The Description text is
        /// what design-time property tools display for the event.
        /// </summary>
        [Description("Fires when a Create Collection request is received from a client.")]
        public event OnBeforeCreateCollectionHandler OnBeforeCreateCollection {
            add { CombineHandler(ref bed, value); }
            remove { RemoveHandler(ref bed, value); }
        }

        [Description("Notifies the application about an incoming custom request.")]
        public event OnBeforeCustomRequestHandler OnBeforeCustomRequest {
            add { CombineHandler(ref bee, value); }
            remove { RemoveHandler(ref bee, value); }
        }

        [Description("Fires when an object download request is received.")]
        public event OnBeforeDownloadObjectHandler OnBeforeDownloadObject {
            add { CombineHandler(ref bef, value); }
            remove { RemoveHandler(ref bef, value); }
        }

        [Description("Fires when a lock request is received.")]
        public event OnBeforeLockObjectHandler OnBeforeLockObject {
            add { CombineHandler(ref beg, value); }
            remove { RemoveHandler(ref beg, value); }
        }

        [Description("Reports the receipt of lock refresh request.")]
        public event OnBeforeRefreshLockHandler OnBeforeRefreshLock {
            add { CombineHandler(ref beh, value); }
            remove { RemoveHandler(ref beh, value); }
        }

        [Description("Fires when an object deletion request is received.")]
        public event OnBeforeRemoveObjectHandler OnBeforeRemoveObject {
            add { CombineHandler(ref bei, value); }
            remove { RemoveHandler(ref bei, value); }
        }

        [Description("Reports object renaming requests.")]
        public event OnBeforeRenameObjectHandler OnBeforeRenameObject {
            add { CombineHandler(ref bej, value); }
            remove { RemoveHandler(ref bej, value); }
        }

        [Description("Fires before a DAV request is processed.")]
        public event OnBeforeRequestHandler OnBeforeRequest {
            add { CombineHandler(ref bek, value); }
            remove { RemoveHandler(ref bek, value); }
        }

        [Description("Notifies the application about attribute change request.")]
        public event OnBeforeSetAttributesHandler OnBeforeSetAttributes {
            add { CombineHandler(ref bel, value); }
            remove { RemoveHandler(ref bel, value); }
        }

        [Description("Fires when an unlock request is received.")]
        public event OnBeforeUnlockObjectHandler OnBeforeUnlockObject {
            add { CombineHandler(ref bem, value); }
            remove { RemoveHandler(ref bem, value); }
        }

        [Description("Fires when an object upload request is received.")]
        public event OnBeforeUploadObjectHandler OnBeforeUploadObject {
            add { CombineHandler(ref ben, value); }
            remove { RemoveHandler(ref ben, value); }
        }

        [Description("Reports an attribute clearance request.")]
        public event OnClearAttributeHandler OnClearAttribute {
            add { CombineHandler(ref beo, value); }
            remove { RemoveHandler(ref beo, value); }
        }

        /// <summary>
        /// Connection-level events follow the same pattern: when several threads subscribe at once,
        /// each add call still records its handler exactly once.
        /// </summary>
        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect {
            add { CombineHandler(ref bep, value); }
            remove { RemoveHandler(ref bep, value); }
        }

        [Description("Lets the application handle the Copy Object request.")]
        public event OnCopyObjectHandler OnCopyObject {
            add { CombineHandler(ref beq, value); }
            remove { RemoveHandler(ref beq, value); }
        }

        [Description("Lets the application handle a calendar creation request.")]
        public event OnCreateCalendarHandler OnCreateCalendar {
            add { CombineHandler(ref ber, value); }
            remove { RemoveHandler(ref ber, value); }
        }

        [Description("Lets the application respond to collection creation request.")]
        public event OnCreateCollectionHandler OnCreateCollection {
            add { CombineHandler(ref bes, value); }
            remove { RemoveHandler(ref bes, value); }
        }

        [Description("Use this event to respond to non-standard DAV requests.")]
        public event OnCustomRequestHandler OnCustomRequest {
            add { CombineHandler(ref bet, value); }
            remove { RemoveHandler(ref bet, value); }
        }

        [Description("Supplies a data chunk received from a client.")]
        public event OnDataHandler OnData {
            add { CombineHandler(ref beu, value); }
            remove { RemoveHandler(ref beu, value); }
        }

        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect {
            add { CombineHandler(ref bev, value); }
            remove { RemoveHandler(ref bev, value); }
        }

        [Description("Allows the application respond to Download Object request.")]
        public event OnDownloadObjectHandler OnDownloadObject {
            add { CombineHandler(ref bew, value); }
            remove { RemoveHandler(ref bew, value); }
        }

        [Description("This event is fired when a download operation completes.")]
        public event OnDownloadObjectCompletedHandler OnDownloadObjectCompleted {
            add { CombineHandler(ref bex, value); }
            remove { RemoveHandler(ref bex, value); }
        }

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            add { CombineHandler(ref bey, value); }
            remove { RemoveHandler(ref bey, value); }
        }

        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign {
            add { CombineHandler(ref bez, value); }
            remove { RemoveHandler(ref bez, value); }
        }

        [Description("Reports a file access error to the application.")]
        public event OnFileErrorHandler OnFileError {
            add { CombineHandler(ref bfa, value); }
            remove { RemoveHandler(ref bfa, value); }
        }

        [Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
        public event OnHeadersPreparedHandler OnHeadersPrepared {
            add { CombineHandler(ref bfb, value); }
            remove { RemoveHandler(ref bfb, value); }
        }

        /// <summary>
        /// As with the other events, unsubscribing a delegate that is not attached leaves this
        /// event's handlers unchanged rather than failing.
        /// </summary>
        [Description("Requests object attributes from the application in fraCustom handling mode.")]
        public event OnListAttributesHandler OnListAttributes {
            add { CombineHandler(ref bfc, value); }
            remove { RemoveHandler(ref bfc, value); }
        }
    }
}
