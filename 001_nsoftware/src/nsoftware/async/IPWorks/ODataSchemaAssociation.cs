/*
 * Gives read access to an AssociationType through public properties. Each property forwards to one
 * getter on the inner object and rethrows MailException as IPWorksException. RefConstraintIndex is
 * the only property that can be set. Every value is read fresh from the inner object on each
 * access, with nothing cached here. Two properties turn the inner result into enums with plain
 * casts.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;
namespace nsoftware.async.IPWorks {
public class ODataSchemaAssociation : ICloneable, IDisposable, IDescriptor {
  private AssociationType obj;

  public ODataSchemaAssociation()  {
    this.obj = new AssociationType(); 
  }

  /// <summary>
  /// Keeps the passed object by reference, so the wrapper reflects later changes made to it.
  /// </summary>
  internal ODataSchemaAssociation(AssociationType obj)  {
    this.obj = obj;
  }

  internal AssociationType Unwrap() {
    return this.obj;
  }

  #region Public properties


  /// <summary>
  /// DefaultValue attributes are metadata for designers and serializers and initialise nothing; the
  /// value returned is whatever the inner object reports.
  /// </summary>
  [DefaultValue(false)]
  public bool ContainsTarget {
    get {
      try {
        return obj.GetContainsTarget();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Description {
    get {
      try {
        return obj.GetLongDescription();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string EntityType {
    get {
      try {
        return obj.GetTypeName();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string FromRole {
    get {
      try {
        return obj.GetFromRole();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string FromRoleDescription {
    get {
      try {
        return obj.GetMultiplicity();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string FromRoleEntity {
    get {
      try {
        return obj.GetAlias();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// C# does not range-check this cast to AssociationMultiplicities, so a number outside the enum's
  /// defined members is returned as is rather than raising an error.
  /// </summary>
  [DefaultValue(AssociationMultiplicities.nmZeroOne)]
  public AssociationMultiplicities FromRoleMultiplicity {
    get {
      try {
        return (AssociationMultiplicities) obj.GetDepth();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string FromRoleSummary {
    get {
      try {
        return obj.GetTarget();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Name {
    get {
      try {
        return obj.GetName4();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue(true)]
  public bool Nullable {
    get {
      try {
        return obj.IsNullable();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// Unchecked enum cast like FromRoleMultiplicity, here to AssociationDeleteActions.
  /// </summary>
  [DefaultValue(AssociationDeleteActions.daNone)]
  public AssociationDeleteActions OnDelete {
    get {
      try {
        return (AssociationDeleteActions) obj.GetDeleteAction();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Partner {
    get {
      try {
        return obj.GetPartner();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue(0)]
  public int RefConstraintCount {
    get {
      try {
        return obj.GetConstraintCount();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// The only setter in this class. The value goes to SetCurrentIndex with no bounds check here, so
  /// an out-of-range index is rejected, if at all, by the inner object. That surfaces as
  /// IPWorksException when the inner object throws MailException.
  /// </summary>
  [DefaultValue(0)]
  public int RefConstraintIndex {
    get {
      try {
        return obj.GetCurrentIndex();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
    set {
      try {
        obj.SetCurrentIndex(value);
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// Read from GetCurrentProperty on every access with nothing cached, so reading it after setting
  /// RefConstraintIndex queries the inner object afresh.
  /// </summary>
  [DefaultValue("")]
  public string RefConstraintProperty {
    get {
      try {
        return obj.GetCurrentProperty();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string RefConstraintReferencedProperty {
    get {
      try {
        return obj.GetCurrentReferencedProperty();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Relationship {
    get {
      try {
        return obj.GetRelationshipName();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string Summary {
    get {
      try {
        return obj.GetSummary();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string ToRole {
    get {
      try {
        return obj.GetToRole();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string ToRoleDescription {
    get {
      try {
        return obj.GetOwner();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string ToRoleEntity {
    get {
      try {
        return obj.GetDescription();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  /// <summary>
  /// Unchecked enum cast, as in FromRoleMultiplicity.
  /// </summary>
  [DefaultValue(AssociationMultiplicities.nmZeroOne)]
  public AssociationMultiplicities ToRoleMultiplicity {
    get {
      try {
        return (AssociationMultiplicities) obj.GetSequence();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }

  [DefaultValue("")]
  public string ToRoleSummary {
    get {
      try {
        return obj.GetScope();
      } catch(MailException e) {
        throw new IPWorksException(e);
      }
    }
  }


  #endregion

  #region Public methods
  /// <summary>
  /// Disposes the inner object only if it implements IDisposable and then clears the field; a
  /// second call finds null and does nothing more.
  /// </summary>
  public void Dispose() {
    if (obj != null && obj is IDisposable)
      ((IDisposable)(obj)).Dispose();
    obj = null;
  }

  /// <summary>
  /// Wraps the result of the inner object's Clone rather than the inner object itself.
  /// </summary>
  public object Clone() {
    return new ODataSchemaAssociation((AssociationType)(this.obj.Clone()));
  }

  #endregion

  #region PropertyGrid-related code.

  /// <summary>
  /// Returns an empty array when the inner object is not an IDescriptor; EditorBrowsable Never
  /// keeps this out of IntelliSense.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if (obj is IDescriptor) {
      return ((IDescriptor)obj).GetDescriptiveProps();
    } else {
      return new string[0];
    }
  }

  /// <summary>
  /// Short-circuits to false when the inner object is not an IDescriptor, so the cast is only
  /// attempted on objects that implement it.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return (obj is IDescriptor) && ((IDescriptor)obj).GetShouldSerialize();
  }

  #endregion
}
}
