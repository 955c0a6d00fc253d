/*
 * Presents an SSH client's terminal settings through ITerminalSettings. Sizes and terminal type go
 * straight to the TerminalInfo captured at construction, and the environment text and terminal
 * request flag go to the client itself. Without a client, getters return 0, an empty string or
 * false, and setters do nothing. Encoded modes are held only by this object and are not passed to
 * the client, while extra options are not stored at all.
 */
using System;
using SBSimpleSSH;
using SBSSHTerm;

namespace SecureBlackbox.Internal
{
	public class SSHTerminalSettings : ComponentObject, ITerminalSettings
	{
		protected TElSimpleSSHClient client;
		protected TElTerminalInfo terminalInfo;
		protected byte[] encodedModes;

		public SSHTerminalSettings(TElSimpleSSHClient client)
		{
			encodedModes = new byte[0];
			this.client = client;
			// TerminalInfo is read once here, so all later size and type calls use this object.
			if (this.client != null)
				terminalInfo = this.client.TerminalInfo;
			else
				terminalInfo = null;
		}

		/// <summary>
		/// Drops the references only; the client is not freed here.
		/// </summary>
		public override void Destroy()
		{
			client = null;
			terminalInfo = null;
			base.Destroy();
		}

		public int GetCols()
		{
			if (terminalInfo != null)
				return terminalInfo.Cols;
			return 0;
		}

		public void SetCols(int value)
		{
			if (terminalInfo != null)
				terminalInfo.Cols = value;
		}

		public int GetRows()
		{
			if (terminalInfo != null)
				return terminalInfo.Rows;
			return 0;
		}

		public void SetRows(int value)
		{
			if (terminalInfo != null)
				terminalInfo.Rows = value;
		}

		public int GetWidth()
		{
			if (terminalInfo != null)
				return terminalInfo.Width;
			return 0;
		}

		public void SetWidth(int value)
		{
			if (terminalInfo != null)
				terminalInfo.Width = value;
		}

		public int GetHeight()
		{
			if (terminalInfo != null)
				return terminalInfo.Height;
			return 0;
		}

		public void SetHeight(int value)
		{
			if (terminalInfo != null)
				terminalInfo.Height = value;
		}

		public string GetEnvironment()
		{
			if (client != null)
				return client.Environment.Text;
			return "";
		}

		public void SetEnvironment(string value)
		{
			if (client != null)
				client.Environment.Text = value;
		}

		public string GetExtraOptions()
		{
			return null;
		}

		public void SetExtraOptions(string value)
		{
		}

		public string GetTerminalType()
		{
			if (terminalInfo != null)
				return terminalInfo.TerminalType;
			return "";
		}

		public void SetTerminalType(string value)
		{
			if (terminalInfo != null)
				terminalInfo.TerminalType = value;
		}

		public bool GetRequestTerminal()
		{
			if (client != null)
				return client.RequestTerminal;
			return false;
		}

		public void SetRequestTerminal(bool value)
		{
			if (client != null)
				client.RequestTerminal = value;
		}

		public byte[] GetEncodedModes()
		{
			return encodedModes;
		}

		public void SetEncodedModes(byte[] value)
		{
			// Stored through Utils.CloneBytes rather than as the caller's reference.
			encodedModes = Utils.CloneBytes(value);
		}
	}
}
