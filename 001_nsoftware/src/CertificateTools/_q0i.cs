/*
 * KeyValueSettings holds a comma-separated settings string with source and target names and an
 * enabled flag, and ParseSettings turns that string into parallel key and value lists. Envelope
 * carries a name, a byte payload and an encoded flag. Both types copy themselves with
 * MemberwiseClone, so their lists and arrays are shared with the copy.
 */
using System;
using Asn1Support;
using CertificateTools;

#pragma warning disable CS8021
#pragma warning disable CS0219
#pragma warning disable CS0168
#pragma warning disable CS1591
#pragma warning disable CS0067

namespace CertificateTools {
	internal class KeyValueSettings
	{
		#region Member Variables
		// Member Variables
		public ObjectList Keys;
		/// <summary>
		/// Values is parallel to Keys: entry i of Values belongs to key i of Keys. Both stay null
		/// until ParseSettings runs.
		/// </summary>
		public ObjectList Values;

		private string settingsText = "";
		private string sourceName = "";
		private string targetName = "";
		private bool enabled = true;
		#endregion


		#region Constructor
		public KeyValueSettings(): base()
		{
			this.enabled = true;
		}
		#endregion

		#region Property Access Methods

		public void SetEnabled(bool value) { this.enabled = value; }

		public void SetSettingsText(string value) { this.settingsText = value; }

		public void SetSourceName(string value) { this.sourceName = value; }

		public void SetTargetName(string value) { this.targetName = value; }

		public bool GetEnabled() { return enabled; }

		public string GetSettingsText() { return settingsText; }

		public string GetSourceName() { return sourceName; }

		public string GetTargetName() { return targetName; }




		#endregion

		/// <summary>
		/// Builds fresh lists on each call, dropping earlier results. An entry without '=' becomes
		/// a key with an empty value. Otherwise the entry splits at the first '=', so with "c=x=y"
		/// the key part is "c" and any later '=' stays on the value side.
		/// </summary>
		public void ParseSettings()
		{
			this.Keys = new ObjectList();
			this.Values = new ObjectList();
			StringTokenizer tokenizer = new StringTokenizer(settingsText, ",", false);
			while (tokenizer.HasMoreTokens())
			{
				string entry = tokenizer.NextToken();
				int separatorIndex;
				if ((separatorIndex = entry.IndexOf("=", StringComparison.Ordinal)) == -1)
				{
					this.Keys.Add(entry.Trim());
					this.Values.Add("");
				}
				else
				{
					this.Keys.Add(StringUtil.Substring(entry, 0, separatorIndex).Trim());
					this.Values.Add(StringUtil.Substring(entry, separatorIndex + 1).Trim());
				}
			};
		}

		/// <summary>
		/// The copy shares the Keys and Values lists with this instance.
		/// </summary>
		public object ShallowCopy()
		{
			return (object)this.MemberwiseClone();
		}
	}

	internal class Envelope : CloneableBase
	{
		private bool encoded;
		private string name = "";
		private byte[] data = new byte[] {};

		/// <summary> Creates a new Envelope instance. </summary>
		public Envelope() : base()
		{
		}

		/// <summary> Creates a new Envelope instance. </summary>
		public Envelope(string name_, byte[] data_, bool encoded_) : base()
		{
			name = name_;
			// Stores the caller's array reference as given, while SetData goes through
			// StringUtil.CopyBytes.
			data = data_;
			encoded = encoded_;
		}

		public string GetName()
		{
			return name;
		}

		public byte[] GetData()
		{
			return data;
		}

		public bool GetEncoded()
		{
			return encoded;
		}

		public void SetData(byte[] data_)
		{
			this.data = StringUtil.CopyBytes(data_);
		}

		public void SetEncoded(bool encoded_)
		{
			this.encoded = encoded_;
		}

		public void SetName(string name_)
		{
			this.name = name_;
		}

		/// <summary>
		/// The clone and the original share the same data array.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
#pragma warning restore CS8021
#pragma warning restore CS0219
#pragma warning restore CS0168
#pragma warning restore CS1591
#pragma warning restore CS0067
