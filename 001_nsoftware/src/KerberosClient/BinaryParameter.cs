/*
 * Pairs a PrincipalInfo with a byte payload: the name and value are read and written through the
 * base realm and service-name accessors, while SetData and SetDataRange store bytes only after
 * passing them through TextUtil encoding.
 */
using System;
using System.Security;
using System.Text;

namespace KerberosClient {
	using IPWorks.KeyChecks;
	internal class BinaryParameter : PrincipalInfo {
		
		protected internal byte[] data;

		public BinaryParameter() : this("", "", "") { }
		
		public BinaryParameter(string imageText) : this(imageText, "", "") { }

		public BinaryParameter(string imageText, string imageData, string imageURL) : base(imageText, imageData, imageURL) { }

		public BinaryParameter(byte[] contentBytes, string imageURL, string submitValue) : base(imageURL, imageURL, submitValue) 
		{
			data = contentBytes;
		}

		public string GetName() { return GetRealm(); }

		public void SetName( string value ) { SetRealm( value ); }

		public string GetValue() { return GetServiceName(); }

		public void SetValue( string value ) { SetServiceName( value ); }

		public byte[] GetData() { return data; }

		public void SetData( byte[] value )
		{		
			const int encodingMode = 8;

			byte[] base64bytes = value;
			// Only input that TextUtil reports as needing conversion is converted first; other
			// input is encoded as given.
			if (TextUtil.NeedsConversion(value)) {
				base64bytes = TextUtil.Convert( encodingMode, value );
			}

			data = TextUtil.EncodeBytes( base64bytes );
		}

		public void SetDataRange( byte[] buffer, int offset, int count )
		{
			data = TextUtil.EncodeBytesRange( buffer, offset, count );
		}


		#region ICloneable Members

		public override object Clone()
		{
			// The copy is shallow, so the clone and the original share one data array.
			return MemberwiseClone();
		}

		#endregion
	}
}
