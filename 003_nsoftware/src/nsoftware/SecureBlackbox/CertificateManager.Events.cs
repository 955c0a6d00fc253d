using System;
using Core;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxCertificateManagerException : SecureBlackboxException
	{

		public SecureBlackboxCertificateManagerException() : base()
		{
            
		}

		public SecureBlackboxCertificateManagerException(string msg) : base(msg)
		{
            
		}

		public SecureBlackboxCertificateManagerException(string msg, Exception e) : base(msg, e)
		{
            
		}

		internal SecureBlackboxCertificateManagerException(Core.SecureBlackboxException2 e) : base(e)
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;

		internal int _opId;

		internal string _id;

		internal object _obj;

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
				// Charset is the only field a handler can set on this event.
				_charset = value; 
			}
		}

		public CertificateManagerSupercoreInterceptEventArgs() : base()
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerErrorEventArgs : EventArgs
	{
		internal string Charset;

		internal int _ErrorCode;

		internal string _Description;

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

		public CertificateManagerErrorEventArgs() : base()
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerExternalSignEventArgs : EventArgs
	{
		internal string Charset;

		internal string _OperationId;

		internal string _HashAlgorithm;

		internal string _Pars;

		internal string _Data;

		internal string _SignedData;

		public string OperationId
		{
			get
			{
				return _OperationId; 
			}
		}

		public string HashAlgorithm
		{
			get
			{
				return _HashAlgorithm; 
			}
		}

		public string Pars
		{
			get
			{
				return _Pars; 
			}
		}

		public string Data
		{
			get
			{
				return _Data; 
			}
		}

		public string SignedData
		{
			get
			{
				return _SignedData; 
			}
			// A handler fills SignedData to return the externally signed result.
			set
			{
				_SignedData = value; 
			}
		}

		public CertificateManagerExternalSignEventArgs() : base()
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerNotificationEventArgs : EventArgs
	{
		internal string Charset;

		internal string _EventID;

		internal string _EventParam;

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

		public CertificateManagerNotificationEventArgs() : base()
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerPasswordNeededEventArgs : EventArgs
	{
		internal string Charset;

		internal string _Password;

		internal bool _Cancel;

		public string Password
		{
			get
			{
				return _Password; 
			}
			// Handlers set Password or Cancel to answer the request.
			set
			{
				_Password = value; 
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

		public CertificateManagerPasswordNeededEventArgs() : base()
		{
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	public class CertificateManagerAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;

		internal string _Description;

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

		public CertificateManagerAsyncCompletedEventArgs() : base()
		{
		}
	}
}
