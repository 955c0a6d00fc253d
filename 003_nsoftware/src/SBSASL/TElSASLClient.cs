using System;
using System.Globalization;
using SBX509;
using SBPKCS7;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBCustomCertStorage;
using SBRandom;
using SBBufferUtils;
using SBStringList;
using SBBaseClasses;
namespace SBSASL
{
	/// <summary>
	///  SASL client base class.
	/// </summary>
	public abstract class TElSASLClient  : TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FValues;
		protected internal TSBSASLChallengeEvent FOnChallenge;
		protected internal TSBSASLGetValueEvent FOnGetValue;
		
		public bool Complete
		{
			get { return GetComplete(); }
		}
		
		public string MechanismName
		{
			get { return GetMechanismName(); }
		}
		
		public TSBSASLSecurityLevel SecurityLevel
		{
			get { return GetSecurityLevel(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("Value")]
		public string this[string Name]
		{
			get { 
					TElSASLClient _self = this;
					return _self.GetValue(Name); 
				}
			set { 
					TElSASLClient _self = this;
					_self.SetValue(Name, value); 
				}
		}
		
		public event TSBSASLChallengeEvent OnChallenge
		{
		    add { FOnChallenge = Delegate.Combine(FOnChallenge, value) as TSBSASLChallengeEvent; }
		    remove { FOnChallenge = Delegate.Remove(FOnChallenge, value) as TSBSASLChallengeEvent; }
		}
		
		public event TSBSASLGetValueEvent OnGetValue
		{
		    add { FOnGetValue = Delegate.Combine(FOnGetValue, value) as TSBSASLGetValueEvent; }
		    remove { FOnGetValue = Delegate.Remove(FOnGetValue, value) as TSBSASLGetValueEvent; }
		}
		
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected internal MetaClass()
			{
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElSASLClient);
			}
			
			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}
			
			public virtual object CreateInstance()
			{
				// The class is abstract, so only a metaclass of a concrete mechanism can create an
				// instance.
				throw new Exception("abstract method");
			}
		}
		
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		protected internal abstract bool GetComplete();
		
		protected internal abstract string GetMechanismName();
		
		public abstract void ProcessChallenge(byte[] Challenge, out byte[] Response);
		
		protected internal virtual void DoChallenge(SBStringList.TElStringList Options)
		{
			// With no handler, the challenge is ignored and Options is left as passed.
			if (FOnChallenge != null)
				FOnChallenge(Options);
		}
		
		protected internal virtual TSBSASLSecurityLevel GetSecurityLevel()
		{
			// The default means no security layer. Mechanisms that protect data override this.
			TSBSASLSecurityLevel result = TSBSASLSecurityLevel.saslAuthOnly;
			return result;
		}
		
		protected internal virtual bool RequestValue(string Name, out string OutValue)
		{
			bool result;
			OutValue = "";
			// The result only says whether a handler is attached, not whether it supplied a value.
			// With no handler, OutValue stays empty.
			result = FOnGetValue != null;
			if (result)
				FOnGetValue(Name, out OutValue);
			return result;
		}
		
		protected internal virtual string RequestValue(string Name)
		{
			// An absent name gives an empty string. ValueExists still throws on a null or empty
			// name.
			string result = SBStrUtils.__Global.EmptyString;
			if (ValueExists(Name))
				result = FValues.Value(SBStrUtils.__Global.LowerCase(Name));
			return result;
		}
		
		/// <summary>
		///  Retrieves a value in the internal list directly.
		/// </summary>
		/// <param name="Name">Name of the value to retrieve.</param>
		/// <remarks> - Name of the value to retrieve.</remarks>
		public string GetValue(string Name)
		{
			string result;
			if (Name == null)
				throw new ArgumentNullException();
			
			if (Name.Length == 0)
				throw new ArgumentException("Value name cannot be empty");
			
			result = FValues.Value(Name.ToLower(CultureInfo.InvariantCulture));
			return result;
		}
		
		/// <summary>
		///  Sets a value directly in the internal list.
		/// </summary>
		/// <param name="Name">Name of the value to set.</param>
		/// <param name="NewValue">New value of the string.</param>
		/// <remarks> - Name of the value to set.<br />- New value of the string.</remarks>
		public void SetValue(string Name, string NewValue)
		{
			int index;
			if (Name == null)
				throw new ArgumentNullException();
			
			if (Name.Length == 0)
				throw new ArgumentException("Value name cannot be empty");
			
			// The list is case-insensitive, so a name differing only in case replaces the earlier
			// entry. Each name then appears at most once.
			index = FValues.IndexOfName(Name.ToLower(CultureInfo.InvariantCulture));
			if (index != -1)
				FValues.RemoveAt(index);
			// The entry keeps the name's original casing and goes to the end of the list.
			FValues.Add(Name + '=' + NewValue);
		}
		
		public TElSASLClient()
		{
			FValues = new SBStringList.TElStringList();
			// Lookups also lowercase the name with the invariant culture, so names match
			// regardless of case.
			FValues.CaseSensitive = false;
		}
		
		public override void Destroy()
		{
			object valuesObj;
			valuesObj = FValues;
			// FValues is null afterwards, so the value members must not be used after Destroy.
			SBUtils.__Global.FreeAndNil(ref valuesObj);
			FValues = valuesObj as SBStringList.TElStringList;
			base.Destroy();
		}
		
		public virtual bool ValueExists(string Name)
		{
			bool result;
			if (Name == null)
				throw new ArgumentNullException();
			
			if (Name.Length == 0)
				throw new ArgumentException("Value name cannot be empty");
			
			result = FValues.IndexOfName(Name.ToLower(CultureInfo.InvariantCulture)) != -1;
			return result;
		}
		
		/// <summary>
		///  Wraps data using security layer protection provided by the SASL mechanism.
		/// </summary>
		/// <param name="InData">Input data.</param>
		/// <param name="InStartIndex">Offset in input data.</param>
		/// <param name="InSize">Input data size.</param>
		/// <param name="OutData">Output buffer.</param>
		/// <param name="OutStartIndex">Offset in output buffer.</param>
		/// <remarks> - Input data.<br />- Offset in input data.<br />- Input data size.<br />- Output buffer.<br />- Offset in output buffer.</remarks>
		public virtual bool WrapData(byte[] InData, int InStartIndex, int InSize, ref byte[] OutData, int OutStartIndex, ref int OutSize)
		{
			bool result;
			// Succeeds only when the caller's OutSize covers InSize and the range of OutSize bytes
			// from OutStartIndex fits inside OutData. A null OutData counts as length 0, so any
			// nonzero OutSize fails.
			result = (OutSize >= InSize) && (OutStartIndex + OutSize <= (OutData == null ? 0 : OutData.Length));
			if (result)
				SBBufferUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
			// OutSize is set to InSize even on failure, so a caller can learn the needed size and
			// retry. For example, InSize 100 with OutSize 50 returns false and leaves OutSize at
			// 100.
			OutSize = InSize;
			return result;
		}
		
		/// <summary>
		///  Unwraps data using security layer protection provided by the SASL mechanism.
		/// </summary>
		/// <param name="InData">Input data.</param>
		/// <param name="InStartIndex">Offset in input data.</param>
		/// <param name="InSize">Input data size.</param>
		/// <param name="OutData">Output buffer.</param>
		/// <param name="OutStartIndex">Offset in output buffer.</param>
		/// <remarks> - Input data.<br />- Offset in input data.<br />- Input data size.<br />- Output buffer.<br />- Offset in output buffer.</remarks>
		public virtual bool UnwrapData(byte[] InData, int InStartIndex, int InSize, ref byte[] OutData, int OutStartIndex, ref int OutSize)
		{
			bool result;
			// Same size and bounds test as WrapData. By default, unwrapping is a plain copy, just
			// like wrapping.
			result = (OutSize >= InSize) && (OutStartIndex + OutSize <= (OutData == null ? 0 : OutData.Length));
			if (result)
				SBBufferUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
			// Reports the required size whether or not the copy happened.
			OutSize = InSize;
			return result;
		}
	}
}
