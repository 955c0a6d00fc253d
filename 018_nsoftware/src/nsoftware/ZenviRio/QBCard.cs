/*
 * Presents one credit card record as properties for its address, postal code, card number, name on
 * card and expiry month and year. Each getter and setter calls the matching method on the wrapped
 * CreditCardInfo inside a try block. The public constructors build a new record, while the
 * internal one and Unwrap let QBCardList share a record with this wrapper. Clone copies the
 * record, Dispose releases it, and the descriptive-props methods forward to it when it supports
 * that interface. After Dispose, any property or Clone call throws NullReferenceException.
 */
#pragma warning disable 1591

using System;



using System.ComponentModel;



namespace nsoftware.ZenviRio {
/// <summary>
/// Wraps a CreditCardInfo. Every property forwards to it and converts a NativeException into an
/// ZenviRioException. Any other exception passes through.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class QBCard :ICloneable, IDisposable, App.Transactions.IDescriptiveProps
{
	
  /// <summary>
  /// All state lives here; wrappers built over the same record see each other's changes.
  /// </summary>
  private App.Transactions.CreditCardInfo obj = null;
  public QBCard() {
			obj = new  App.Transactions.CreditCardInfo();
  }
  /// <summary>
  /// Passes number and expiry straight to the CreditCardInfo constructor, with no checks made in
  /// this class.
  /// </summary>
  public QBCard(String number, int expMonth, int expYear) {
			obj = new  App.Transactions.CreditCardInfo(number, expMonth, expYear);
  }
  public QBCard(String number, int expMonth, int expYear, String address, String postalCode) {
			obj = new  App.Transactions.CreditCardInfo(number, expMonth, expYear, address, postalCode);
  }
  
	/// <summary>
	/// Keeps the given record by reference without copying; a null record fails only when first
	/// used.
	/// </summary>
	internal QBCard(App.Transactions.CreditCardInfo obj) {
		this.obj = obj;
  }
  internal App.Transactions.CreditCardInfo Unwrap() {
		return obj;
  }

	
		[DefaultValue("")]
		public string Address
		{
			get
			{
				try
				{
					return obj.GetAddress();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAddress(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// DefaultValue(1) marks month 1 as the designer's reset value, so a month of 1 is not
		/// shown as changed.
		/// </summary>
		[DefaultValue(1)]
		public int ExpMonth
		{
			get
			{
				try
				{
					return obj.GetExpirationMonth();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetExpirationMonth(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// The designer reset value for the year is 0, unlike the month's 1.
		/// </summary>
		[DefaultValue(0)]
		public int ExpYear
		{
			get
			{
				try
				{
					return obj.GetExpirationYear();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetExpirationYear(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string NameOnCard
		{
			get
			{
				try
				{
					return obj.GetNameOnCard();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetNameOnCard(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string Number
		{
			get
			{
				try
				{
					return obj.GetCardNumber();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCardNumber(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string PostalCode
		{
			get
			{
				try
				{
					return obj.GetPostalCode();
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetPostalCode(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
  /// <summary>
  /// Calling this twice is harmless because the second call finds obj null. The cast through object
  /// lets the IDisposable test compile whatever CreditCardInfo declares.
  /// </summary>
  public void Dispose() {
		if (obj != null && obj is System.IDisposable) {
			((System.IDisposable)(object) obj).Dispose();
	  }
		obj = null;
	}

    /// <summary>
    /// Clones the record and wraps the copy in a new card; after Dispose this throws
    /// NullReferenceException.
    /// </summary>
    public object Clone() {
			return new QBCard((App.Transactions.CreditCardInfo)obj.Clone());
    }

    /// <summary>
    /// Hidden from IntelliSense. It returns an empty array, not null, when the record lacks
    /// IDescriptiveProps or has been disposed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((Object) obj is App.Transactions.IDescriptiveProps) {
        return ((App.Transactions.IDescriptiveProps) ((Object) obj)).GetDescriptiveProps();
      }
      return new string[0];
    }

    /// <summary>
    /// Falls back to false when the record lacks IDescriptiveProps or has been disposed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if ((Object) obj is App.Transactions.IDescriptiveProps) {
        return ((App.Transactions.IDescriptiveProps) ((Object) obj)).GetShouldSerialize();
      }
      return false;
    }
  
} }
