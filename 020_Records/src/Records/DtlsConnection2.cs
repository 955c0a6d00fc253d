/*
 * Wraps a DtlsConnection that it creates with itself as owner and the caller's lock object, and
 * keeps host, subject, epoch, identity and MTU values set from outside. Outgoing events such as
 * alerts, warnings, handshake and record data, errors, messages and certificate details are passed
 * straight to the handler. Incoming datagrams enter through DeliverPacket, which runs under the
 * shared lock and either hands them to the connection or adds them to a pending list.
 */
using System;
using System.Collections.Generic;

namespace Records
{
	internal sealed class DtlsConnection2 : ICloneable, IConnectionOwner
	{
		public DtlsConnection2(ConnectionHandler handler, object syncRoot)
		{
			this.handler = handler;
			this.syncRoot = syncRoot;
			// The connection is given this wrapper as its owner and the same syncRoot that
			// DeliverPacket locks on.
			this.connection = new DtlsConnection(this, syncRoot);
		}

		public void SetHost(String host)
		{
			this.host = host;
		}

		public void SetIdentity(String identity)
		{
			this.identity = identity;
		}

		public void SetMtu(int mtu)
		{
			this.mtu = mtu;
		}

		public void SetSubject(String subject)
		{
			this.subject = subject;
		}

		public void SetEpoch(int epoch)
		{
			this.epoch = epoch;
		}

		public DtlsConnection GetRecords()
		{
			return this.connection;
		}

		public String GetHost()
		{
			return this.host;
		}

		public String GetSubject()
		{
			return this.subject;
		}

		public int GetEpoch()
		{
			return this.epoch;
		}

		/// <summary>
		/// Each forwarding method passes this wrapper to the handler along with its arguments
		/// unchanged, except Close, which passes nothing.
		/// </summary>
		public void SendAlert(int eventID, String eventDescription)
		{
			this.handler.yk(this, eventID, eventDescription);
		}

		public void SendWarning(int errorCode, String description)
		{
			this.handler.yL(this, errorCode, description);
		}

		public void SendHandshake(byte[] dataIn)
		{
			this.handler.oq(this, dataIn);
		}

		public void SendRecord(byte[] dataIn)
		{
			this.handler.oS(this, dataIn);
		}

		public void Close()
		{
			this.handler.kN();
		}

		public void ReportError(int eventID, String errorType, String description)
		{
			this.handler.oq(this, eventID, errorType, description);
		}

		public void SendMessage(String line)
		{
			this.handler.oG(this, line);
		}

		public void ProcessFragment(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept)
		{
			this.handler.e(this, certEncoded, certSubject, certIssuer, status, accept);
		}

		public void DeliverPacket(byte[] data)
		{
			// Holding syncRoot makes the flag check and the delivery or queueing one step for
			// every other holder of the same lock.
			lock (syncRoot) {
				if (deliverDirectly) {
					this.connection.ReceiveDatagram(data);
				} else {
					this.pendingPackets.Add(data);
				}
			}
		}

		public Object Clone()
		{
			// Always throws EngineException with code 702, so no copy is ever made.
			throw new EngineException(702, "Clone is not supported by DTLSConnection.");
		}

		private String host = String.Empty;
		private String subject = String.Empty;
		private int epoch = 0;
		private String identity = String.Empty;
		private int mtu = 0;
		/// <summary>
		/// True sends datagrams straight to the connection; false collects them in pendingPackets.
		/// </summary>
		private bool deliverDirectly = true;
		private List<byte[]> pendingPackets = new List<byte[]>();
		private object syncRoot = null;
		private DtlsConnection connection = null;
		private ConnectionHandler handler = null;
	}
}
