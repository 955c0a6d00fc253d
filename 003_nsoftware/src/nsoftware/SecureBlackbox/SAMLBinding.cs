/*
 * Public wrapper that exposes a BindingState through typed properties, casting the state's int
 * codes to the SAMLBindingTypes, SAMLPOSTBindingModes and SignatureValidities enums and back. Each
 * accessor turns a SecureBlackboxErrorBase from the state into a SecureBlackboxException that
 * wraps it, and other exceptions pass through. The internal constructor and Unwrap share the state
 * object with library code without copying. Clone wraps the object returned by the state's
 * CloneObject.
 */
using System;
using System.ComponentModel;
using System.Text;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class SAMLBinding : ICloneable, IDisposable, IDesignerProperties
    {
          private BindingState obj;
          
          public SAMLBinding()
		  {
				obj = new BindingState();
          }
		  
		  /// <summary>
		  /// Wraps the given state as is; both holders then see the same fields.
		  /// </summary>
		  internal SAMLBinding(BindingState obj)
		  {
				this.obj = obj;
          }
		  
		  /// <summary>
		  /// Returns the wrapped state itself, so library code can read and set fields that have no
		  /// public setter here.
		  /// </summary>
		  internal BindingState Unwrap()
		  {
				return obj;
          }
		  
		  [DefaultValue(SAMLBindingTypes.csbtNone)]
          public SAMLBindingTypes BindingType
		  {
				get
				{
					try
					{
						// Casting an int to an enum does no range check, so any stored code comes
						// back unchanged, even one with no named enum value.
						return (SAMLBindingTypes)obj.GetBindingType();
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
						// The enum is stored as its int code with no validation.
						obj.SetBindingType((int)value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string Body
		  {
				get
				{
					try
					{
						return obj.GetBody();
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
						// Passed straight to the state without checks; null is stored as given.
						obj.SetBody(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string Encoding
		  {
				get
				{
					try
					{
						return obj.GetEncoding();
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
						obj.SetEncoding(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue(false)]
          public bool ForceSign
		  {
				get
				{
					try
					{
						return obj.GetForceSign();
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
						obj.SetForceSign(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string FormTemplate
		  {
				get
				{
					try
					{
						return obj.GetFormTemplate();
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
						obj.SetFormTemplate(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		  }		  
		  [DefaultValue(SAMLPOSTBindingModes.cspmClient)]
          public SAMLPOSTBindingModes POSTMode
		  {
				get
				{
					try
					{
						// Reads RawPostMode, which the BindingState constructor leaves at 0.
						return (SAMLPOSTBindingModes)obj.GetPostMode();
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
						obj.SetPostMode((int)value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string RelayState
		  {
				get
				{
					try
					{
						return obj.GetRelayState();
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
						obj.SetRelayState(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string SignatureAlgorithm
		  {
				get
				{
					try
					{
						return obj.GetSignatureAlgorithm();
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
						obj.SetSignatureAlgorithm(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  /// <summary>
		  /// Read-only: this wrapper has no setter, so only code holding the BindingState can
		  /// change it through SetValidationResult. A newly built state holds 1.
		  /// </summary>
		  [DefaultValue(SignatureValidities.svtValid)]
          public SignatureValidities SignatureValidationResult
		  {
				get
				{
					try
					{
						return (SignatureValidities)obj.GetValidationResult();
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue(false)]
          public bool Signed
		  {
				get
				{
					try
					{
						return obj.GetSigned();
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
						obj.SetSigned(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue("")]
          public string URL
		  {
				// Backed by the state's Url field.
				get
				{
					try
					{
						return obj.GetUrl();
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
						obj.SetUrl(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
		  [DefaultValue(true)]
          public bool VerifySignatures
		  {
				get
				{
					try
					{
						return obj.GetVerifySignatures();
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
						obj.SetVerifySignatures(value);
					}
					catch (SecureBlackboxErrorBase _ex)
					{
						throw new SecureBlackboxException(_ex);
          			}
          		}
          }		  
          /// <summary>
          /// After Dispose the state reference is null, so later property access or Clone throws
          /// NullReferenceException, which is not converted to SecureBlackboxException.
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
                // The cast assumes CloneObject returns a BindingState.
                return new SAMLBinding((BindingState) obj.CloneObject());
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
              // False when the state does not implement IDesignerProperties; the && keeps the cast
              // result from being used in that case.
              return obj is IDesignerProperties && (obj as IDesignerProperties).GetShouldSerialize();
          }
		  }
}
