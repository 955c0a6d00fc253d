/*
 * Drives an SNPP paging session over the connection that the base class rZp provides. Public entry
 * points all go through DoAction with a numeric code, which runs one action at a time: connect,
 * disconnect, page, reset, or send a raw command. Every command line goes through jB, which sends
 * it and then checks reply lines until a final code arrives, throwing on an error code. The page
 * data (pager id, message, caller id, raw command) lives in fields that ResetFields clears. Trace,
 * status and error text is forwarded to an HVN owner when one was supplied.
 */
using System;
using pellelor;

namespace pellelor {
    internal sealed class Hwj : rZp {
        //public property definitions
        private int currentAction = 0;
        /// <summary>
        /// Raw line sent by action 5. jH and jm both store it here before running that action, and
        /// ResetFields clears it.
        /// </summary>
        private string command = "";
        private string callerId = "";
        private string loginId = "";
        private string message = "";
        private string pagerId = "";
        //other internal fields
        private bool singleLineMessage = false;
        //Events class
        private HVN events = null;
        /// <summary>
        /// A Hoe thrown by oj(444) is caught, so construction still completes, and ResetFields then
        /// sets every page field to an empty string.
        /// </summary>
        public Hwj(object owner, object context): base(owner, context) {
            if (owner is HVN) {
                this.events = (HVN) owner;
            }
            oc(HoX.g);
            jQ(true);
            try {
                oj(444);
            }
            catch (Hoe e) {
            } 
    
            ResetFields();
        }
        public override void Fg(object owner){
            if (owner is HVN) {
                this.events = (HVN) owner;
            }
            base.Fg(owner);
        }
        /// <summary>
        /// Handles two named settings. When setting.h() is true, the current value is returned as
        /// text; otherwise the new value is stored and an empty string is returned. Any other name
        /// falls through to the base class.
        /// </summary>
        protected internal override string gj(Hoj setting) {
            if (setting.a("SingleLineMessage")) {
                if (setting.h()) {
                    return this.singleLineMessage.ToString();
                }
                this.singleLineMessage = setting.a();
            }
            else if (setting.a("LoginId")) {
                if (setting.h()) {
                    return this.loginId;
                }
                this.loginId = setting.q();
            }
            else {
                return base.gj(setting);
            }
            return "";
        }
        /// <summary>
        /// The four wrappers map to action codes: gl connects (1), Fw disconnects (2), k connects
        /// and pages (3), and mr clears the page fields (4).
        /// </summary>
        public override void gl() {
            jy(1);
        }
        public override void Fw() {
            jy(2);
        }
        public override void mr() {
            jy(4);
        }
        public void k() {
            jy(3);
        }
        /// <summary>
        /// Null becomes an empty string. An empty command makes action 5 do nothing beyond the busy
        /// check and the cleanup.
        /// </summary>
        public void jH(string value) {
            command = (value != null) ? value : "";
            DoAction(5);
        }
        /// <summary>
        /// Sends one command line and waits for its final reply. Each reply line is judged by its
        /// first character: 1 means more lines follow; 2 ends the exchange, except 214, which
        /// continues; 3, 8 or 9 also end it. Any other character, or an empty line, raises error
        /// 321. EnsureConnected calls this with null right after FV(), so the first reply after
        /// connecting is checked like any other.
        /// </summary>
        internal void jB(string line) { 
            if (line != null) pN(0, line);
            VV(line, "\r\n");
            bool error = false;
            while (true) {
                // Direction 1 marks reply lines in the trace; direction 0 marks sent lines and
                // direction 2 marks informational messages.
                pN(1, base.B);
                int length = base.B.Length;
                if (length > 0) {
                    switch (base.B[0]) {
                        case '1':
                            break;
                        case '2':
                            // Example: a reply starting "250" returns, while a "214" line is
                            // treated like a 1xx line, so FK() is called and base.B is examined
                            // again.
                            if (base.B.StartsWith("214", StringComparison.Ordinal)) {
                                break;
                            }
                            return;
                        case '3':
                        case '8':
                        case '9':
                            return;
                        default:
                            error = true;
                            break;
                    }
                }
                else {
                    error = true;
                }
                if (error) {
                    throw new Hoe(321, "SNPP protocol error. " + base.B + ".");
                }
                FK();
            }
        }
        /// <summary>
        /// Each step goes through jB, so an error reply to PAGE stops the page before any message
        /// is sent. jB returns on a reply starting with 3, which lets the DATA step hand over to
        /// the body. The body ends with a line holding only a dot: message "hi" goes out as
        /// "hi\r\n." followed by the CRLF that jB adds.
        /// </summary>
        private void SendPage() {
            if (pagerId.Length == 0) {
                throw new Hoe(324, "Please specify a pagerId.");
            }
            jB("PAGE " +
                pagerId);
            if (singleLineMessage) {
                jB("MESS " +
                    message);
            }
            else {
                jB("DATA");
                jB(message +
                    "\r\n.");
            }
            jB("SEND");
        }
        /// <summary>
        /// Clears the pager id, message, caller id and command; loginId and singleLineMessage keep
        /// their values.
        /// </summary>
        private void ResetFields() {
            string empty;
            pagerId = empty = "";
            message = empty;
            callerId = empty;
            command = empty;
        }
        /// <summary>
        /// Connects only when ge() is false; an existing connection is reused without resending
        /// LOGI or CALL. If any reply fails, the connection is dropped through ForceDisconnect,
        /// whose own error is ignored, and the original Hoe is rethrown.
        /// </summary>
        private void EnsureConnected() {
            if (!ge()) {
                pN(2, "Connecting to SNPP server.");
                FV();
                try {
                    jB(null);
                    if (loginId.Length > 0) {
                        jB("LOGI " +
                            loginId);
                    }
                    if (callerId.Length > 0) {
                        jB("CALL " +
                            callerId);
                    }
                }
                catch (Hoe e) {
                    try {
                        ForceDisconnect();
                    }
                    catch (Hoe ie) {
                    }
                    throw e;
                }
            }
        }
        /// <summary>
        /// Fo(false) sits in finally, so the connection state is dropped even when QUIT gets an
        /// error reply.
        /// </summary>
        private void ForceDisconnect() {
            if (ge()) {
                try {
                    pN(2, "Forcing disconnection from SNPP server.");
                    jB("QUIT");
                }
                finally {
                    Fo(false);
                }
            }
        }
        public bool T() {
            return currentAction == 0;
        }
        public void jy(int action) {
            DoAction(action);
        }
        /// <summary>
        /// Action 0 calls mg() directly, without the busy check. Every other code is claimed under
        /// the lock on base.J, so a second call while one is running throws 323 instead of
        /// interleaving commands on the connection.
        /// </summary>
        private void DoAction(int action) {
            if (action == 0) {
                mg();
                return;
            }
            lock ( base.J) {
                if (currentAction != 0) {
                    throw new Hoe(323, "Busy performing current action.");
                }
                mQ();
                currentAction = action;
            }
            try {
                switch (action) {
                    case 3:
                        EnsureConnected();
                        SendPage();
                        break;
                    case 1:
                        EnsureConnected();
                        break;
                    case 2:
                        ForceDisconnect();
                        break;
                    case 4:
                        ResetFields();
                        break;
                    case 5:
                        if (command.Length > 0) {
                            jB(command);
                        }
                        break;
                }
            }
            finally {
                // Cleanup runs whatever the outcome of the action. When base.xxq reports 201,
                // h(false, false) is tried with its error ignored, and then la() runs.
                // currentAction is reset in an inner finally, so a failure in that cleanup still
                // leaves the component idle.
                lock ( base.J) {
                    try {
                        if (base.xxq != null) {
                            if (base.xxq.a() == 201) {
                                try {
                                    h(false, false);
                                }
                                catch (Hoe be) {
                                }
                            }
                            la();
                        }
                    }
                    finally {
                        currentAction = 0;
                        mV();
                    }
                }
            }
        }
        public string n() {
            return jy();
        }
        public void jt(string value) {
            try {
                FF(value);
            }
            catch (Hoe e) {
                throw e;
            }
        }
        public int L() {
            return jt();
        }
        public void jK(int value) {
            oj(value);
        }
        public string q() {
            return pagerId;
        }
        public void jp(string value) {
            pagerId = (value != null) ? value : "";
        }
        public string J() {
            return message;
        }
        public void jV(string value) {
            message = (value != null) ? value : "";
        }
        public string z() {
            return callerId;
        }
        public void jQ(string value) {
            callerId = (value != null) ? value : "";
        }
        public void jm(string value) { 
            command = (value != null) ? value : "";
            DoAction(5);
        }
        /// <summary>
        /// Only the event, status code and description are forwarded; detail is not passed on.
        /// </summary>
        public override void Hm(string connectionEvent, int statusCode, string description, string detail){
            if (events != null) {
                events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        /// <summary>
        /// A nonzero code is turned into Hoe 322 and handed to ce() rather than being traced.
        /// </summary>
        public override void pm(int code, string description) {
            if (code == 0) { 
                pN(2, "Connected.");
            }
            else {
                ce(new Hoe(322, "Error communicating with server."));
            }

        }
        /// <summary>
        /// Same handling as pm, applied to disconnection.
        /// </summary>
        public override void pg(int code, string description) {
            if (code == 0) { 
                pN(2, "Disconnected.");
            }
            else {
                ce(new Hoe(322, "Error communicating with server."));
            }

        }
        //event firing methods
        public override void pN(int direction, string text) { if (events != null) events.FirePITrail(direction, text); } 
        public override void pF(int code, string description) { if (events != null) events.FireError(code, description); } 
    }
}
