/*
 * Small settings item holding an index, a 64-bit timestamp and a label, settable through
 * properties and copied between instances with CopyFrom.
 */
namespace CadesSigning
{
	public class SignatureStamp : SettingsItem
	{
		protected internal int IndexValue;
		protected internal long TimestampValue;
		protected internal string LabelValue;
		/// <summary>
		/// Shared by the constructor and by CopyFrom with a null source, so both give the same
		/// defaults: 0, 0 and whatever ErrorUtils.EmptyString returns.
		/// </summary>
		protected internal void ResetState()
		{
			IndexValue = 0;
			TimestampValue = 0L;
			LabelValue = ErrorUtils.EmptyString();
		}
		public override void CopyFrom(SettingsItem source)
		{
			SignatureStamp self = this;
			// A null source resets this stamp instead of reaching the type check, so
			// CopyFrom(null) acts as a clear.
			if (source == null)
			{
				self.ResetState();
				return;
			}
			if (!(source is SignatureStamp))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			// The base class copies its part first, then the three fields of this class are taken
			// from the source.
			base.CopyFrom(source);
			IndexValue = (source as SignatureStamp).IndexValue;
			TimestampValue = (source as SignatureStamp).TimestampValue;
			LabelValue = (source as SignatureStamp).LabelValue;
		}
		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new SignatureStamp();
			return item;
		}
		public SignatureStamp()
		{
			SignatureStamp self = this;
			self.ResetState();
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public int GetIndex()
		{
			int result = IndexValue;
			return result;
		}
		public long GetTimestamp()
		{
			long result = TimestampValue;
			return result;
		}
		public string GetLabel()
		{
			string result = LabelValue;
			return result;
		}
		public int Index
		{
			get
			{
				SignatureStamp self = this;
				return self.GetIndex();
			}
			set
			{
				IndexValue = value;
			}
		}
		public long Timestamp
		{
			get
			{
				SignatureStamp self = this;
				return self.GetTimestamp();
			}
			set
			{
				TimestampValue = value;
			}
		}
		public string Label
		{
			get
			{
				SignatureStamp self = this;
				return self.GetLabel();
			}
			set
			{
				LabelValue = value;
			}
		}
	}
}
