// Stand-in for the QuickBooks request processor (the COM server the host program installs): opens a
// connection and a session on a company file and answers qbXML add, query, modify and delete requests
// from a small in-memory company built from the requests it gets. Companies live for the process,
// one per company file name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace QuickBooks {
	public class RequestProcessor {
		private static readonly Dictionary<string, Company> Companies = new Dictionary<string, Company>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Company> sessions = new Dictionary<string, Company>();
		private bool connected;

		public short MajorVersion { get { return 13; } }
		public short MinorVersion { get { return 0; } }

		public void OpenConnection(string applicationId, string applicationName) {
			connected = true;
		}

		public void CloseConnection() {
			connected = false;
			sessions.Clear();
		}

		public string BeginSession(string companyFile, int mode) {
			if (!connected) {
				throw new COMException("Connection not open.", unchecked((int) 0x80040408));
			}
			Company company;
			lock (Companies) {
				if (!Companies.TryGetValue(companyFile ?? "", out company)) {
					company = new Company(companyFile ?? "");
					Companies[company.File] = company;
				}
			}
			string ticket = Guid.NewGuid().ToString("B");
			sessions[ticket] = company;
			return ticket;
		}

		public void EndSession(string ticket) {
			if (!sessions.Remove(ticket ?? "")) {
				throw new COMException("Invalid ticket.", unchecked((int) 0x80040401));
			}
		}

		public string GetCurrentCompanyFileName(string ticket) {
			return Session(ticket).File;
		}

		public string ProcessRequest(string ticket, string qbXML) {
			Company company = Session(ticket);
			XDocument request;
			try {
				request = XDocument.Parse(qbXML);
			}
			catch (System.Xml.XmlException ex) {
				throw new COMException("The request is not well-formed XML: " + ex.Message, unchecked((int) 0x80040400));
			}
			XElement messages = request.Root == null ? null : request.Root.Element("QBXMLMsgsRq");
			if (messages == null) {
				throw new COMException("QBXMLMsgsRq is missing.", unchecked((int) 0x80040400));
			}
			XElement answers = new XElement("QBXMLMsgsRs");
			lock (company) {
				foreach (XElement rq in messages.Elements()) {
					XElement rs = company.Answer(rq);
					answers.Add(rs);
					if ((int) rs.Attribute("statusCode") >= 1000 && (string) messages.Attribute("onError") == "stopOnError") {
						break;
					}
				}
			}
			return new XDeclaration("1.0", null, null) + "\n" + new XElement("QBXML", answers).ToString(SaveOptions.DisableFormatting);
		}

		private Company Session(string ticket) {
			Company company;
			if (ticket == null || !sessions.TryGetValue(ticket, out company)) {
				throw new COMException("Invalid ticket.", unchecked((int) 0x80040401));
			}
			return company;
		}
	}
}
