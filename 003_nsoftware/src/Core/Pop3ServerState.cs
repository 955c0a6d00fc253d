/*
 * Records which POP3 extensions a TElPOP3Client reports, giving each supported extension its own
 * bit in FeatureFlags. It also copies the client's expiry, login delay, implementation text and
 * SASL mechanism list. Update always calls ResetFields first, so values from an earlier client
 * never carry over, and a null client leaves the state reset and unavailable. CopyFrom and
 * NewInstance let the CloneableItem base duplicate a snapshot, and the getters and matching
 * read-only properties expose the fields.
 */
namespace Core
{
	public class Pop3ServerState : CloneableItem
	{
		protected internal bool AvailableFlag;
		
		protected internal int ExpirationSeconds;
		
		protected internal long FeatureFlags;
		
		protected internal int LoginDelayMs;
		
		protected internal string DetailsText;
		
		protected internal string AuthMethods;
		
		protected internal void ResetFields()
		{
			AvailableFlag = false;
			// The reset value for the expiry is minus one, not zero. POP3ServerInfo declares the
			// same default.
			ExpirationSeconds = - 1;
			FeatureFlags = 0L;
			LoginDelayMs = 0;
			DetailsText = ValueUtilities.Empty();
			AuthMethods = ValueUtilities.Empty();
		}
		
		protected internal void  Update(SBPOP3Client.TElPOP3Client Client)
		{
			Pop3ServerState state = this;
			state.ResetFields();
			if (Client == null)
				return ;
			// This is set before any feature test, so a non-null client marks the state available
			// even if it reports no extensions.
			AvailableFlag = true;
			if (Client.ExtAPOPSupported)
				FeatureFlags |= 1L;
			if (Client.ExtEXPIRESupported)
				FeatureFlags |= 2L;
			if (Client.ExtIMPLEMENTATIONSupported)
				FeatureFlags |= 4L;
			if (Client.ExtLOGIN_DELAYSupported)
				FeatureFlags |= 8L;
			if (Client.ExtRESP_CODESSupported)
				FeatureFlags |= 0x10L;
			if (Client.ExtSASLSupported)
			{
				FeatureFlags |= 0x20L;
				// The mechanism names are joined with commas only when SASL is reported. Otherwise
				// AuthMethods keeps the empty reset value.
				AuthMethods = SBStrUtils.__Global.StringJoin(',', Client.ExtSASLMechanisms);
			}
			if (Client.ExtTOPSupported)
				FeatureFlags |= 0x40L;
			if (Client.ExtUIDLSupported)
				FeatureFlags |= 0x80L;
			if (Client.ExtUSERSupported)
				FeatureFlags |= 0x100L;
			ExpirationSeconds = Client.ExtExpire;
			LoginDelayMs = Client.ExtLoginDelay;
			DetailsText = Client.ExtImplementation;
		}
		
		public override void  CopyFrom(CloneableItem source)
		{
			Pop3ServerState state = this;
			// A null source resets this instance instead of throwing.
			if (source == null)
			{
				state.ResetFields();
				return ;
			}
			// Any other CloneableItem type goes to ThrowInvalidObjectType before base.CopyFrom or
			// any field copy runs.
			if (!(source is Pop3ServerState))
				ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
			AvailableFlag = ((Pop3ServerState) source).AvailableFlag;
			ExpirationSeconds = ((Pop3ServerState) source).ExpirationSeconds;
			FeatureFlags = ((Pop3ServerState) source).FeatureFlags;
			LoginDelayMs = ((Pop3ServerState) source).LoginDelayMs;
			DetailsText = ((Pop3ServerState) source).DetailsText;
			AuthMethods = ((Pop3ServerState) source).AuthMethods;
		}
		
		public override CloneableItem NewInstance()
		{
			CloneableItem instance = new Pop3ServerState();
			return instance;
		}
		
		public Pop3ServerState() : 
				base()
		{
			Pop3ServerState state = this;
			state.ResetFields();
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		public bool GetAvailable()
		{
			bool value = AvailableFlag;
			return value;
		}
		
		public long GetFeatures()
		{
			long value = FeatureFlags;
			return value;
		}
		
		public int GetExpirationPeriod()
		{
			int value = ExpirationSeconds;
			return value;
		}
		
		public int GetLoginDelay()
		{
			int value = LoginDelayMs;
			return value;
		}
		
		public string GetServerDetails()
		{
			string value = DetailsText;
			return value;
		}
		
		public string GetSupportedAuths()
		{
			string value = AuthMethods;
			return value;
		}
		
		public bool Available
		{
			get
			{
				Pop3ServerState state = this;
				bool value = state.GetAvailable();
				return value;
			}
			
		}
		
		public int ExpirationPeriod
		{
			get
			{
				Pop3ServerState state = this;
				int value = state.GetExpirationPeriod();
				return value;
			}
			
		}
		
		public long Features
		{
			get
			{
				Pop3ServerState state = this;
				long value = state.GetFeatures();
				return value;
			}
			
		}
		
		public int LoginDelay
		{
			get
			{
				Pop3ServerState state = this;
				int value = state.GetLoginDelay();
				return value;
			}
			
		}
		
		public string ServerDetails
		{
			get
			{
				Pop3ServerState state = this;
				string value = state.GetServerDetails();
				return value;
			}
			
		}
		
		public string SupportedAuths
		{
			get
			{
				Pop3ServerState state = this;
				string value = state.GetSupportedAuths();
				return value;
			}
			
		}
	}
}
