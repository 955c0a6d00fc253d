/*
 * Describes one SAML service endpoint by binding, priority, index, location, a service code and an
 * entity ID. SAMLServiceInfo is the public wrapper over SamlServiceCore; it exposes these values
 * read-only except Priority, and turns core errors into SecureBlackboxException. The core either
 * works on a TElSAMLEndpoint attached through Init, reading and writing binding, priority, index
 * and location on that endpoint, or, with no endpoint, keeps those values in its own fallback
 * fields. The service code and entity ID are always held locally.
 */
using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
public class SAMLServiceInfo : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
  private Core.SamlServiceCore obj;

  public SAMLServiceInfo() {
    obj = new Core.SamlServiceCore();
  }

  internal SAMLServiceInfo(Core.SamlServiceCore obj) {
    this.obj = obj;
  }

  internal Core.SamlServiceCore Unwrap() { return this.obj; }
    /// <summary>
    /// BindingType casts the core's integer binding index straight to the SAMLBindingTypes enum.
    /// </summary>
    [DefaultValue(SAMLBindingTypes.csbtNone)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
  public SAMLBindingTypes BindingType {
    get {
      try {
        return (SAMLBindingTypes)this.obj.GetBinding();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue("")]
  public string EntityID {
    get {
      try {
        return this.obj.GetEntityId();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue("")]
  public string Location {
    get {
      try {
        return this.obj.GetLocation();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue(-1)]
  public int Priority {
    get {
      try {
        return this.obj.GetPriority();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    // The only settable wrapper property; the core sends the value to the attached endpoint or to
    // its fallback field.
    set {
      try {
        this.obj.SetPriority(value);
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue(0)]
  public int Service {
    get {
      try {
        return this.obj.GetService();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    [DefaultValue(0)]
  public int ServiceIndex {
    get {
      try {
        return this.obj.GetIndex();
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  public void Dispose() {
    if(this.obj != null && this.obj is IDisposable) {
      ((IDisposable)this.obj).Dispose();
    }
    this.obj = null;
  }

  public object Clone() {
    return new SAMLServiceInfo((Core.SamlServiceCore)this.obj.CloneObject());
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if(this.obj is Core.IDesignerProperties) {
      return ((Core.IDesignerProperties)this.obj).GetDescriptiveProps();
    }
    return new string[]{};
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return this.obj is Core.IDesignerProperties && ((Core.IDesignerProperties)this.obj).GetShouldSerialize();
  }
}
}
namespace Core
{
	public class SamlServiceCore : CloneableItem
	{
		/// <summary>
		/// The Fallback fields matter only while no endpoint is attached; once FEntity is set, the
		/// getters and setters ignore them.
		/// </summary>
		protected internal int FallbackBinding;
		protected internal int FallbackIndex;
		protected internal int FallbackPriority;
		protected internal string FallbackLocation;
		protected internal int ServiceCode;
		protected internal string FallbackEntityId;
		/// <summary>
		/// Endpoint that the values redirect to; this class holds it but never creates or disposes
		/// it.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint FEntity;
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new SamlServiceCore();
			return result;
		}
		public override void CopyFrom(CloneableItem source)
		{
			if (!(source is SamlServiceCore))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			FallbackBinding = ((SamlServiceCore)source).FallbackBinding;
			FallbackIndex = ((SamlServiceCore)source).FallbackIndex;
			FallbackPriority = ((SamlServiceCore)source).FallbackPriority;
			FallbackLocation = ((SamlServiceCore)source).FallbackLocation;
			ServiceCode = ((SamlServiceCore)source).ServiceCode;
			FallbackEntityId = ((SamlServiceCore)source).FallbackEntityId;
			// The endpoint is copied by reference, so a copy made while an endpoint is attached
			// shares it, and setting Priority, Index, Location or Binding through either instance
			// changes it for both.
			FEntity = ((SamlServiceCore)source).FEntity;
		}
		/// <summary>
		/// Starting values: index and priority -1, empty location and entity ID, service 0,
		/// fallback binding code 3, and no endpoint.
		/// </summary>
		public void ResetDefaults()
		{
			FallbackBinding = 3;
			FallbackIndex = -1;
			FallbackLocation = "";
			FallbackPriority = -1;
			ServiceCode = 0;
			FallbackEntityId = "";
			FEntity = null;
		}
		/// <summary>
		/// Attaching an endpoint does not move the fallback values onto it; from then on the
		/// endpoint's own values are returned, and values set earlier are no longer visible.
		/// </summary>
		public void Init(SBXMLSAMLMetadata.TElSAMLEndpoint Entity)
		{
			FEntity = Entity;
		}
		public int GetBinding()
		{
			int result;
			if (FEntity != null)
			{
				// The endpoint stores a binding flag, converted here to the index form callers
				// use; SetBinding performs the reverse conversion.
				result = SamlBindingConverters.BindingFlagToIndex(FEntity.Binding);
			}
			else
			{
				result = FallbackBinding;
			}
			return result;
		}
		public int GetPriority()
		{
			int result;
			if (FEntity != null)
			{
				result = FEntity.Priority;
			}
			else
			{
				result = FallbackPriority;
			}
			return result;
		}
		public int GetIndex()
		{
			int result;
			if (FEntity != null)
			{
				result = FEntity._Index;
			}
			else
			{
				result = FallbackIndex;
			}
			return result;
		}
		public string GetLocation()
		{
			string result;
			if (FEntity != null)
			{
				result = FEntity.Location;
			}
			else
			{
				result = FallbackLocation;
			}
			return result;
		}
		public int GetService()
		{
			// Service and entity ID never come from the endpoint, so they stay local even after
			// Init.
			int result = ServiceCode;
			return result;
		}
		public string GetEntityId()
		{
			string result = FallbackEntityId;
			return result;
		}
		public void SetBinding(int value)
		{
			if (FEntity != null)
			{
				FEntity.Binding = SamlBindingConverters.BindingIndexToFlag(value);
			}
			else
			{
				FallbackBinding = value;
			}
		}
		public void SetPriority(int value)
		{
			if (FEntity != null)
			{
				FEntity.Priority = value;
			}
			else
			{
				FallbackPriority = value;
			}
		}
		public void SetIndex(int value)
		{
			if (FEntity != null)
			{
				FEntity._Index = value;
			}
			else
			{
				FallbackIndex = value;
			}
		}
		public void SetLocation(string value)
		{
			if (FEntity != null)
			{
				FEntity.Location = value;
			}
			else
			{
				FallbackLocation = value;
			}
		}
		public void SetService(int value)
		{
			ServiceCode = value;
		}
		public void SetEntityId(string value)
		{
			FallbackEntityId = value;
		}
		public SamlServiceCore()
		{
			SamlServiceCore self = this;
			self.ResetDefaults();
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public int Binding
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetBinding();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetBinding(value);
			}
		}
		public int Index
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetIndex();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetIndex(value);
			}
		}
		public int Priority
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetPriority();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetPriority(value);
			}
		}
		public string Location
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetLocation();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetLocation(value);
			}
		}
		public int Service
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetService();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetService(value);
			}
		}
		public string EntityId
		{
			get
			{
				SamlServiceCore self = this;
				return self.GetEntityId();
			}
			set
			{
				SamlServiceCore self = this;
				self.SetEntityId(value);
			}
		}
	}
}
