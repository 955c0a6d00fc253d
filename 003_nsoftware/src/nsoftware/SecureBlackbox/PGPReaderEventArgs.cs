/*
 * Argument objects passed to a PGP reader's events. Each class keeps its values in internal fields
 * that code in the same assembly fills, and exposes them through properties. Most properties are
 * read-only. A few, namely Skip, Passphrase, Proceed, Cancel, Data and one Charset, also have
 * setters, so a handler can write a value back into the object. Every class except the
 * async-completion one also holds an internal Charset field.
 */
using System;
using System.ComponentModel;

using SBConstants;
using SBUtils;

namespace nsoftware.SecureBlackbox
{
	#region Event Args

	/// <summary>
	/// The only class here that exposes Charset as a property, and a writable one; OpId, Id and Obj
	/// are read-only.
	/// </summary>
	public class PGPReaderSupercoreInterceptEventArgs : 
		System.EventArgs
	{
		#region Fields

		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		#endregion
		
		#region  Properties

		public int OpId
		{
			get
			{
				return _opId;
			}
		}
		
		public string Id
		{
			get
			{
				return _id;
			}
		}
		
		public object Obj
		{
			get
			{
				return _obj;
			}
		}
		
		public string Charset
		{
			get
			{
				return _charset;
			}
			set
			{
				_charset = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Holds the key IDs as one string, an integer protection value and whether a passphrase was
	/// used, all read-only.
	/// </summary>
	public class PGPReaderEncryptionInfoEventArgs : System.EventArgs
	{
		#region Fields

		internal string Charset;
		internal string _KeyIDs;
		internal int _EncryptedProtection;
		internal bool _PassphraseUsed;

		#endregion

		#region Properties

		public string KeyIDs
		{
			get
			{
				return _KeyIDs;
			}
		}
		
		public int EncryptedProtection
		{
			get
			{
				return _EncryptedProtection;
			}
		}
		
		public bool PassphraseUsed
		{
			get
			{
				return _PassphraseUsed;
			}
		}

		#endregion
	}

	/// <summary>
	/// Holds an integer error code and its text description.
	/// </summary>
	public class PGPReaderErrorEventArgs : System.EventArgs
	{
		#region Fields

		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		#endregion

		#region Properties

		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
		
		public string Description
		{
			get
			{
				return _Description;
			}
		}

		#endregion
	}

	/// <summary>
	/// Every value is a string; only Data has a setter, so a handler can fill it while the other
	/// four stay read-only.
	/// </summary>
	public class PGPReaderExternalDecryptEventArgs : System.EventArgs
	{
		#region Fields

		internal string Charset;
		internal string _OperationId;
		internal string _Algorithm;
		internal string _Pars;
		internal string _EncryptedData;
		internal string _Data;
		
		#endregion Fields

        #region Properties

        public string OperationId
        {
            get
            {
                return _OperationId;
            }
        }

        public string Algorithm
        {
            get
            {
                return _Algorithm;
            }
        }

        public string Pars
        {
            get
            {
                return _Pars;
            }
        }

        public string EncryptedData
        {
            get
            {
                return _EncryptedData;
            }
        }

        public string Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        #endregion Properties
	}

	/// <summary>
	/// Holds the file name and a timestamp kept as a string, both read-only.
	/// </summary>
	public class PGPReaderFileExtractionFinishEventArgs : System.EventArgs
	{
		#region Fields

        internal string Charset;
		internal string _FileName;
		internal string _Timestamp;

		#endregion

		#region Properties

		public string FileName
		{
			get
			{
				return _FileName;
			}
		}
		
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
		}

		#endregion
	}

	/// <summary>
	/// Adds a writable Skip flag to the same file name and string timestamp that the finish class
	/// carries.
	/// </summary>
	public class PGPReaderFileExtractionStartEventArgs : System.EventArgs
	{
		#region Fields

        internal string Charset;
		internal string _FileName;
		internal string _Timestamp;
		internal bool _Skip;

		#endregion

		#region Properties

		public string FileName
		{
			get
			{
				return _FileName;
			}
		}
		
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
		}
		
		public bool Skip
		{
			get
			{
				return _Skip;
			}
			set
			{
				_Skip = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Passphrase and Skip are writable; KeyID, UserID and MainKey are read-only.
	/// </summary>
	public class PGPReaderKeyPassphraseNeededEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal string _KeyID;
		internal string _UserID;
		internal bool _MainKey;
		internal string _Passphrase;
		internal bool _Skip;
		
		#endregion
		
		#region Properties

		public string KeyID
		{
			get
			{
				return _KeyID;
			}
		}
		
		public string UserID
		{
			get
			{
				return _UserID;
			}
		}
		
		public bool MainKey
		{
			get
			{
				return _MainKey;
			}
		}
		
		public string Passphrase
		{
			get
			{
				return _Passphrase;
			}
			set
			{
				_Passphrase = value;
			}
		}
		
		public bool Skip
		{
			get
			{
				return _Skip;
			}
			set
			{
				_Skip = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Proceed is writable; the tar file name is read-only.
	/// </summary>
	public class PGPReaderMultipleFilesFoundEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal string _TarFileName;
		internal bool _Proceed;
		
		#endregion
		
		#region Properties

		public string TarFileName
		{
			get
			{
				return _TarFileName;
			}
		}
		
		public bool Proceed
		{
			get
			{
				return _Proceed;
			}
			set
			{
				_Proceed = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Only read-only strings: an event ID and its parameter.
	/// </summary>
	public class PGPReaderNotificationEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		
		#endregion
		
		#region Properties

		public string EventID
		{
			get
			{
				return _EventID;
			}
		}
		
		public string EventParam
		{
			get
			{
				return _EventParam;
			}
		}

		#endregion
	}

	/// <summary>
	/// The same writable Passphrase and Skip as the key variant, without any key details.
	/// </summary>
	public class PGPReaderPassphraseNeededEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal string _Passphrase;
		internal bool _Skip;
		
		#endregion
		
		#region Properties

		public string Passphrase
		{
			get
			{
				return _Passphrase;
			}
			set
			{
				_Passphrase = value;
			}
		}
		
		public bool Skip
		{
			get
			{
				return _Skip;
			}
			set
			{
				_Skip = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Current and Total are 64-bit counts; Cancel is the only writable member.
	/// </summary>
	public class PGPReaderProgressEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal long _Current;
		internal long _Total;
		internal bool _Cancel;
		
		#endregion
		
		#region Properties

		public long Current
		{
			get
			{
				return _Current;
			}
		}
		
		public long Total
		{
			get
			{
				return _Total;
			}
		}
		
		public bool Cancel
		{
			get
			{
				return _Cancel;
			}
			set
			{
				_Cancel = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Key IDs as one string plus an integer signature type.
	/// </summary>
	public class PGPReaderSignedEventArgs : System.EventArgs
	{
		#region Fields
		
		internal string Charset;
		internal string _KeyIDs;
		internal int _SignatureType;
		
		#endregion
		
		#region Properties

		public string KeyIDs
		{
			get
			{
				return _KeyIDs;
			}
		}
		
		public int SignatureType
		{
			get
			{
				return _SignatureType;
			}
		}

		#endregion
	}

	/// <summary>
	/// Unlike the other classes, this one has no Charset field; it holds only an error code and a
	/// description.
	/// </summary>
	public class PGPReaderAsyncCompletedEventArgs : System.EventArgs
	{
		#region Fields

		internal int _ErrorCode;
		internal string _Description;

		#endregion

		#region Properties

		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
		
		public string Description
		{
			get
			{
				return _Description;
			}
		}

		#endregion
	}

	#endregion

}
