namespace ibe160C {
    // InSitu test set-up: the folders of a test run and the reader of test request files (XML:
    // a root element whose children are From, To, Protocol, Signed, Encrypted, Compressed, MDN,
    // MDNSigned, MDNSync, MDNSSL, SignerCert, ReceiptSignerCert, Payload, PayloadType (repeated), AS1's
    // ToEmail and RecipientCert, and step
    // elements SendStatus, SendData, ReceiptStatus, ReceiptData, ReceiveStatus, ReceiveData,
    // Payload-Data, DecryptStatus, SignatureStatus, DecompressStatus, Summary with Id, Kind and
    // Payload attributes).
    internal sealed class ICz {
        private string dataDir = "", requestDir = "", payloadDir = "", statusDir = "", archiveDir = "", logDir = "", myId = "";
        private ICd current;
        private string email = "", mailServer = "", cert = "", certPassword = "", certSubject = "";

        /// <summary>Log of the last parse.</summary>
        public string k = "";

        public void m(string value) { dataDir = value ?? ""; }
        public void F(string value) { requestDir = value ?? ""; }
        public string F() { return requestDir; }
        public void H(string value) { payloadDir = value ?? ""; }
        public void P(string value) { statusDir = value ?? ""; }
        public string P() { return Folder(statusDir); }
        public void C(string value) { archiveDir = value ?? ""; }
        public string d() { return Folder(archiveDir); }
        public void G(string value) { logDir = value ?? ""; }
        public void K(string value) { myId = value ?? ""; }
        public void T(string value) { email = value ?? ""; }
        public void d(string value) { mailServer = value ?? ""; }
        public void w(string value) { cert = value ?? ""; }
        public void r(string value) { certPassword = value ?? ""; }
        public void o(string value) { certSubject = value ?? ""; }
        /// <summary>AS1 settings: own address (drf), mail server (h), own certificate file, password and subject (L, n, B).</summary>
        public string drf { get { return email; } }
        public string h { get { return mailServer; } }
        public string L { get { return cert; } }
        public string n { get { return certPassword; } }
        public string B { get { return certSubject; } }
        /// <summary>Folders: payloads (drd), certificates (s: the data folder), logs (I).</summary>
        public string drd { get { return Folder(payloadDir); } }
        public string s { get { return dataDir; } }
        public string I { get { return Folder(logDir); } }

        /// <summary>The current test.</summary>
        public ICd m() { return current; }

        /// <summary>Originator of the current test.</summary>
        public string H() { return current == null ? "" : current.m; }

        /// <summary>Recipient of the current test.</summary>
        public string l() { return current == null ? "" : current.o; }

        private static string Folder(string path) {
            return path.Length == 0 || path.EndsWith(FilePath.o()) ? path : path + FilePath.o();
        }

        /// <summary>Reads the test request in the file.</summary>
        public ICd Km(string path) {
            XmlDocumentReader reader = new XmlDocumentReader(null, null);
            reader.o(path);
            XmlElementNode root = reader.oH();
            ICd test = new ICd();
            test.Path = path;
            k = "Parsing " + path + "\r\n";
            for (int i = 0; i < root.T(); i++) {
                XmlElementNode node = root.d(i);
                string name = XmlElementNode.Local(node.j());
                string text = node.QX().Trim();
                bool flag = Pb.fq(text, "true") || text == "1";
                switch (name) {
                    case "From": test.m = text; break;
                    case "To": test.o = text; break;
                    case "Protocol": test.F = text; break;
                    case "Signed": test.N = flag; break;
                    case "Encrypted": test.b = flag; break;
                    case "Compressed": test.S = flag; break;
                    case "MDN": test.l = flag; break;
                    case "MDNSigned": test.i = flag; break;
                    case "MDNSync": test.dqv = flag; break;
                    case "MDNSSL": test.p = flag; break;
                    case "SignerCert": test.n = text; break;
                    case "ReceiptSignerCert": test.v = text; break;
                    case "Payload": test.W.Add(text); break;
                    case "PayloadType": test.dqw.Add(text); break;
                    case "ToEmail": test.I = text; break;
                    case "RecipientCert": test.B = text; break;
                    case "SendStatus": test.dqx.X = Step(node); break;
                    case "SendData": test.dqx.a = Data(node); break;
                    case "SendPayloadData": test.dqx.dqs.Add(Data(node)); break;
                    case "ReceiptStatus": test.dqy.X = Step(node); break;
                    case "ReceiptData": test.dqy.a = Data(node); break;
                    case "ReceiptPayloadData": test.dqy.dqs.Add(Data(node)); break;
                    case "ReceiveStatus": test.dqz.X = Step(node); break;
                    case "ReceiveData": test.dqz.dqu = Data(node); break;
                    case "PayloadData": test.dqz.dqt.Add(Data(node)); break;
                    case "PayloadCheck": test.dqz.K.Add(Step(node)); break;
                    case "DecryptStatus": test.dqz.Q = Step(node); break;
                    case "SignatureStatus": test.dqz.p = Step(node); break;
                    case "DecompressStatus": test.dqz.Y = Step(node); break;
                    case "ReceivedReceiptStatus": test.dra.X = Step(node); break;
                    case "ReceivedReceiptData": test.dra.dqu = Data(node); break;
                    case "ReceivedReceiptSignature": test.dra.p = Step(node); break;
                    case "Summary": test.drb = Step(node); break;
                    default: k += "Unknown element " + name + "\r\n"; break;
                }
            }
            return test;
        }

        private static ICO Kind(string text) {
            return text == "report-failures" ? ICO.v : text == "exchanged" ? ICO.x : ICO.w;
        }

        private static ICK Step(XmlElementNode node) {
            ICK step = new ICK();
            step.X = node.Attribute("Id") ?? node.QX().Trim();
            step.G = Kind(node.Attribute("Kind") ?? "");
            return step;
        }

        private static ICt Data(XmlElementNode node) {
            ICt step = new ICt();
            step.X = node.Attribute("Id") ?? node.QX().Trim();
            step.G = Kind(node.Attribute("Kind") ?? "");
            step.U = Kind(node.Attribute("Data") ?? "");
            string payload = node.Attribute("Payload");
            if (!string.IsNullOrEmpty(payload)) step.o = int.Parse(payload);
            return step;
        }

        /// <summary>Reads the test request file given and keeps it as the current test.</summary>
        public void KF(string path) {
            current = Km(path);
        }

        /// <summary>Starts the current test (or the newest request for this party) on the sender; returns the request file used.</summary>
        public string KB(As2SenderEngine sender) {
            if (current == null) {
                string log = "";
                current = As2ReceiverEngine.F(myId, "", false, this, ref log);
                k += log;
            }
            if (current == null) return "";
            sender.Jh(this);
            return current.Path;
        }

        /// <summary>Moves the request file of the test to the archive folder; returns what was done.</summary>
        public string KY(ICd test) {
            if (test == null || test.Path.Length == 0 || !System.IO.File.Exists(test.Path)) return "nothing to move\r\n";
            string target = d() + System.IO.Path.GetFileName(test.Path);
            if (System.IO.File.Exists(target)) System.IO.File.Delete(target);
            System.IO.File.Move(test.Path, target);
            return "moved " + test.Path + " to " + target + "\r\n";
        }
    }
}
