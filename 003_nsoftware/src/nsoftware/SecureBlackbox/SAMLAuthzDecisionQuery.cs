/*
 * Public wrapper that exposes an AuthzDecisionQueryState through properties. Each
 * SecureBlackboxErrorBase thrown by the state is turned into a SecureBlackboxException that
 * carries it. The internal constructor and Unwrap let library code share one state object with the
 * wrapper without copying. Clone wraps the object returned by the state's CloneObject in a new
 * wrapper.
 */
using System;
using System.ComponentModel;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class SAMLAuthzDecisionQuery : ICloneable, IDisposable, IDesignerProperties
    {
          private AuthzDecisionQueryState obj;
          
          public SAMLAuthzDecisionQuery()
		  {
				obj = new AuthzDecisionQueryState();
          }
		  
		  /// <summary>
		  /// Wraps the given state as is, so changes made through either reference are seen by the
		  /// other.
		  /// </summary>
		  internal SAMLAuthzDecisionQuery(AuthzDecisionQueryState obj)
		  {
				this.obj = obj;
          }
		  
		  /// <summary>
		  /// Returns the wrapped state itself, not a copy.
		  /// </summary>
		  internal AuthzDecisionQueryState Unwrap()
		  {
				return obj;
          }
		  
		  [DefaultValue("")]
          public string Actions
		  {
				// Only SecureBlackboxErrorBase is converted; other exception types pass through
				// unchanged.
				get
				{
					try
					{
						return obj.GetActions();
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
          		}
		  		set
		  		{
					try
					{
						obj.SetActions(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string Resource
		  {
				get
				{
					try
					{
						return obj.GetResource();
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
		  		set
		  		{
					try
					{
						obj.SetResource(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		  }		 
          /// <summary>
          /// After Dispose the state reference is null. Any later property access or Clone then
          /// throws NullReferenceException, which the catch blocks do not convert.
          /// </summary>
          public void Dispose()
		  {
                if(obj != null && obj != null) 
				{
					(obj as IDisposable).Dispose();
				}
				obj = null;
          }		  
          public object Clone()
          {
                return new SAMLAuthzDecisionQuery((AuthzDecisionQueryState) obj.CloneObject());
          }
		
            
          [EditorBrowsableAttribute(EditorBrowsableState.Never)]
          public string[] GetDescriptiveProps()
          {
              // Returns an empty array when the state does not implement IDesignerProperties.
              if (obj is IDesignerProperties) {
                  return (obj as IDesignerProperties).GetDescriptiveProps();
              }
              return new string[] {};
          }
          
          [EditorBrowsableAttribute(EditorBrowsableState.Never)]
          public bool GetShouldSerialize()
          {
              return obj is IDesignerProperties && (obj as IDesignerProperties).GetShouldSerialize();
          }
		  }
}
