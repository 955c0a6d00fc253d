// Written from the Account component, which names these types (absent from the part): its
// event args (filled by its Fire* methods, as the other components' args are), its account-type and
// request-mode enums, its events interface and its exception. (Its About editor is in ZenviRio.cs.)
using System;

namespace nsoftware.ZenviRio {
	public class AccountErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class AccountSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset); } }
		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertIssuer = null;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _Status = null;
		public string Status { get { return _Status; } }
		internal bool _Accept = false;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class AccountSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class AccountStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class AccountWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	/// <summary>The account types, valued as the engine's AccountType names them.</summary>
	public enum AccountTypeTypes {
		atNotSet, atAccountsPayable, atAccountsReceivable, atBank, atCostOfGoodsSold, atCreditCard, atEquity, atExpense, atFixedAsset,
		atIncome, atLongTermLiability, atOtherAsset, atOtherCurrentAsset, atOtherCurrentLiability, atOtherExpense, atOtherIncome,
		atNonPosting, atSuspense
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum AccountQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioAccountException : ZenviRioException {
		protected ZenviRioAccountException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioAccountException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Account component.</summary>
	internal interface SessionContext { }
}
