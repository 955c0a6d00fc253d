/*
 * Holds the parts of a SAML artifact as plain fields: a type code, an endpoint index, a source ID,
 * a message handle, the remaining artifact bytes and a free-text annotation. The constructor and
 * Reset give every field a known default. AssignNative fills the fields from a SBXMLSAMLBind
 * artifact object, and CopyFrom copies another SamlArtifact through its public properties. Each
 * property forwards to its Get or Set method, which reads or writes the Raw field with no checks.
 * RemainingArtifact has no setter, so from outside it changes only through Reset, CopyFrom or
 * AssignNative.
 */
using System;

namespace CadesSigning
{
	public  class SamlArtifact : SettingsItem
	{
	
		protected internal int RawEndPointIndex;
	
		protected internal byte[] RawMessageHandle;
	
		protected internal int RawTypeCode;
		
		protected internal byte[] RawRemainingArtifact;
		
		protected internal byte[] RawSourceId;
		
		protected internal string RawAnnotation;

		public override CadesSigning.SettingsItem CreateEmpty()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.SamlArtifact();
			return result;
		}

		public override void Reset()
		{
			// Defaults are type code 4, endpoint index 0, and empty byte arrays and annotation, so
			// no field is null after construction or Reset.
			this.RawTypeCode = 4;
			this.RawEndPointIndex = 0;
			this.RawSourceId = CadesSigning.ErrorUtils.EmptyByteArray();
			this.RawMessageHandle = CadesSigning.ErrorUtils.EmptyByteArray();
			this.RawRemainingArtifact = CadesSigning.ErrorUtils.EmptyByteArray();
			this.RawAnnotation = CadesSigning.ErrorUtils.EmptyString();
		}
		
		public override void CopyFrom(SettingsItem source)
		{
			// The casts below rely on this type test. The three byte arrays go through CloneBytes,
			// so the two objects do not share those arrays.
			if (!(source is CadesSigning.SamlArtifact))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawEndPointIndex = ((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).EndPointIndex;
			this.RawMessageHandle = CadesSigning.ErrorUtils.CloneBytes(((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).MessageHandle);
			this.RawTypeCode = ((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).TypeCode;
			this.RawRemainingArtifact = CadesSigning.ErrorUtils.CloneBytes(((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).RemainingArtifact);
			this.RawSourceId = CadesSigning.ErrorUtils.CloneBytes(((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).SourceId);
			this.RawAnnotation = ((CadesSigning.SamlArtifact)(((SettingsItem)(source)))).Annotation;
		}

		public void AssignNative(SBXMLSAMLBind.TElSAMLArtifact Source)
		{
			// Source is already typed as TElSAMLArtifact, so this test fails only when Source is
			// null.
			if (!(Source is SBXMLSAMLBind.TElSAMLArtifact))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			// Reset runs first, so the annotation, which is not read from Source, ends up empty
			// rather than keeping an older value.
			this.Reset();
			this.RawTypeCode = Source.TypeCode;
			this.RawEndPointIndex = Source.EndPointIndex;
			// SourceID and MessageHandle are cloned through CloneArray, while RemainingArtifact
			// below is stored as Source returns it.
			this.RawSourceId = SBBufferUtils.__Global.CloneArray(Source.SourceID);
			this.RawMessageHandle = SBBufferUtils.__Global.CloneArray(Source.MessageHandle);
			this.RawRemainingArtifact = Source.RemainingArtifact;
		}
		
		public int GetEndPointIndex()
		{
			int result = default(int);
			result = this.RawEndPointIndex;
			return result;
		}
		
		public void SetEndPointIndex(int value)
		{
			this.RawEndPointIndex = value;
		}
		
		public byte[] GetMessageHandle()
		{
			byte[] result = default(byte[]);
			result = this.RawMessageHandle;
			return result;
		}
		
		/// <summary>
		/// Stores the caller's array reference as given, and the getters return the stored array,
		/// so edits to that array by either side show up here.
		/// </summary>
		public void SetMessageHandle(byte[] value)
		{
			this.RawMessageHandle = value;
		}
		
		public int GetTypeCode()
		{
			int result = default(int);
			result = this.RawTypeCode;
			return result;
		}
		
		public void SetTypeCode(int value)
		{
			this.RawTypeCode = value;
		}
		
		public byte[] GetRemainingArtifact()
		{
			byte[] result = default(byte[]);
			result = this.RawRemainingArtifact;
			return result;
		}
		
		public byte[] GetSourceId()
		{
			byte[] result = default(byte[]);
			result = this.RawSourceId;
			return result;
		}
		
		public void SetSourceId(byte[] value)
		{
			this.RawSourceId = value;
		}
		
		public string GetAnnotation()
		{
			string result = default(string);
			result = this.RawAnnotation;
			return result;
		}
		
		public void SetAnnotation(string value)
		{
			this.RawAnnotation = value;
		}
		
		/// <summary>
		/// Calling Reset here gives a new artifact the same defaults that Reset applies later.
		/// </summary>
		public SamlArtifact() : base()
		{
			this.Reset();
		}
		
		/// <summary>
		/// Clears an object's data and releases all resources allocated by it.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}
		
		public int EndPointIndex
		{
			get
			{
				return this.GetEndPointIndex();
			}
			set
			{
				this.SetEndPointIndex(value);
			}
		}
		
		public byte[] MessageHandle
		{
			get
			{
				return this.GetMessageHandle();
			}
			set
			{
				this.SetMessageHandle(value);
			}
		}
		
		public int TypeCode
		{
			get
			{
				return this.GetTypeCode();
			}
			set
			{
				this.SetTypeCode(value);
			}
		}

		public byte[] RemainingArtifact
		{
			get
			{
				return this.GetRemainingArtifact();
			}
		}

		public byte[] SourceId
		{
			get
			{
				return this.GetSourceId();
			}
			set
			{
				this.SetSourceId(value);
			}
		}
		
		public string Annotation
		{
			get
			{
				return this.GetAnnotation();
			}
			set
			{
				this.SetAnnotation(value);
			}
		}
	}
}
