/*
 * Presents one credit memo line as a set of string properties. Each getter and setter calls the
 * matching method on the wrapped CreditMemoLine inside a try block. An item either owns a new line
 * from the public constructor or shares one passed in by CreditMemoItemList, and Unwrap hands that
 * same line back so the list can store it. Clone copies the inner line, Dispose releases it, and
 * the two descriptive-props methods forward to the line when it supports that interface. After
 * Dispose the inner reference is null, so a property call then throws NullReferenceException
 * rather than ZenviRioException.
 */
#pragma warning disable 1591

using System;



using System.ComponentModel;



namespace nsoftware.ZenviRio {
/// <summary>
/// Wraps a CreditMemoLine. Every property forwards to it and converts a NativeException into an
/// ZenviRioException. Any other exception, such as InvalidCastException from the casts, passes through
/// unchanged.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class CreditMemoItem :ICloneable, IDisposable, App.Transactions.IDescriptiveProps
{
	
  /// <summary>
  /// All state lives in this line, so two items built on the same line see each other's changes.
  /// </summary>
  private App.Transactions.CreditMemoLine obj = null;
  /// <summary>
  /// Creates a new line that this item alone holds.
  /// </summary>
  public CreditMemoItem() {
			obj = new  App.Transactions.CreditMemoLine();
  }
  
	/// <summary>
	/// Keeps the given line by reference without copying. A null line is accepted here and only
	/// fails once a property or Clone is used.
	/// </summary>
	internal CreditMemoItem(App.Transactions.CreditMemoLine obj) {
		this.obj = obj;
  }
  /// <summary>
  /// Returns the live line, not a copy, so changes made through either reference reach the other.
  /// </summary>
  internal App.Transactions.CreditMemoLine Unwrap() {
		return obj;
  }

	
		/// <summary>
		/// DefaultValue("") tells designers and the property grid that an empty string is the reset
		/// state. Only other values are shown as changed or serialized by the designer.
		/// </summary>
		[DefaultValue("")]
		public string Aggregate
		{
			get
			{
				try
				{
					return ((App.Transactions.ValueField) obj).GetAggregate();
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
					obj.SetCachedValue(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// The getter calls the line directly but the setter goes through the ItemLine2 view. A
		/// line that is not an ItemLine2 can therefore be read but not written.
		/// </summary>
		[DefaultValue("")]
		public string Amount
		{
			get
			{
				try
				{
					return obj.GetAmount();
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
					((App.Transactions.ItemLine2) obj).SetAmount(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// Both directions call the line without a cast, so only a NativeException from the line
		/// can change what the caller sees.
		/// </summary>
		[DefaultValue("")]
		public string ClassId
		{
			get
			{
				try
				{
					return obj.GetClassId();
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
					obj.SetClassId(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		/// <summary>
		/// Same split as Amount: reading works on any CreditMemoLine, but writing needs the
		/// ItemLine2 view.
		/// </summary>
		[DefaultValue("")]
		public string ClassName
		{
			get
			{
				try
				{
					return obj.GetClassName();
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
					((App.Transactions.ItemLine2) obj).SetClassName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string Description
		{
			get
			{
				try
				{
					return obj.GetDescription();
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
					obj.SetDescription(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string GroupId
		{
			get
			{
				try
				{
					return obj.GetItemGroupId();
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
					obj.SetItemGroupId(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		[DefaultValue("")]
		public string GroupName
		{
			get
			{
				try
				{
					return obj.GetItemGroupName();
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
					obj.SetItemGroupName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// The reverse of Amount: writing calls the line directly, while reading needs the line to
		/// be an ItemLine2.
		/// </summary>
		[DefaultValue("")]
		public string ItemId
		{
			get
			{
				try
				{
					return ((App.Transactions.ItemLine2) obj).GetItemId();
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
					obj.SetItemId(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		/// <summary>
		/// Like ItemId, only the getter needs the ItemLine2 view.
		/// </summary>
		[DefaultValue("")]
		public string ItemName
		{
			get
			{
				try
				{
					return ((App.Transactions.ItemLine2) obj).GetItemName();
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
					obj.SetItemName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// Both directions go through the AddModField view, so the line must be an AddModField for
		/// either one to work.
		/// </summary>
		[DefaultValue("")]
		public string LineId
		{
			get
			{
				try
				{
					return ((App.Transactions.AddModField) obj).GetDateValue();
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
					((App.Transactions.AddModField) obj).SetDateValue(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		[DefaultValue("")]
		public string Other1
		{
			get
			{
				try
				{
					return obj.GetOther1();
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
					obj.SetOther1(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string Other2
		{
			get
			{
				try
				{
					return obj.GetOther2();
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
					obj.SetOther2(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string OverrideAccountId
		{
			get
			{
				try
				{
					return obj.GetOverrideItemAccountId();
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
					obj.SetOverrideItemAccountId(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		[DefaultValue("")]
		public string OverrideAccountName
		{
			get
			{
				try
				{
					return obj.GetOverrideItemAccountName();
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
					obj.SetOverrideItemAccountName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string PriceLevelId
		{
			get
			{
				try
				{
					return obj.GetPriceLevelId();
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
					obj.SetPriceLevelFullName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		[DefaultValue("")]
		public string PriceLevelName
		{
			get
			{
				try
				{
					return obj.GetPriceLevelName();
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
					obj.SetPriceLevelName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// Only the setter needs the ItemLine2 view; the getter works on any line.
		/// </summary>
		[DefaultValue("")]
		public string Quantity
		{
			get
			{
				try
				{
					// Reading this property still goes to the inner object. A NativeException
					// raised there surfaces as an ZenviRioException.
					return obj.GetQuantity();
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
					((App.Transactions.ItemLine2) obj).SetQuantity(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		/// <summary>
		/// Rate and RatePercent are written through separate methods of the line, SetRateByAmount
		/// and SetRateByPercent. Whether setting one changes what the other returns depends on the
		/// line.
		/// </summary>
		[DefaultValue("")]
		public string Rate
		{
			get
			{
				try
				{
					return obj.GetRate();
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
					obj.SetRateByAmount(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string RatePercent
		{
			get
			{
				try
				{
					return obj.GetRatePercent();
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
					obj.SetRateByPercent(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		[DefaultValue("")]
		public string ServiceDate
		{
			get
			{
				try
				{
					return obj.GetServiceDate();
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
					obj.SetServiceDate(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// The setter goes through the ItemLine2 view while the getter does not, the same split as
		/// Amount.
		/// </summary>
		[DefaultValue("")]
		public string TaxCodeId
		{
			get
			{
				try
				{
					return obj.GetSalesTaxCodeId();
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
					((App.Transactions.ItemLine2) obj).SetSalesTaxCodeId(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
		[DefaultValue("")]
		public string TaxCodeName
		{
			get
			{
				try
				{
					return obj.GetSalesTaxCodeName();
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
					obj.SetSalesTaxCodeName(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}

	
		/// <summary>
		/// Only the getter needs the ItemLine2 view here, as with ItemId.
		/// </summary>
		[DefaultValue("")]
		public string UnitOfMeasure
		{
			get
			{
				try
				{
					return ((App.Transactions.ItemLine2) obj).GetUnitOfMeasure();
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
					obj.SetUnitOfMeasure(value);
                }
				catch(App.Transactions.NativeException ex)
				{
					throw new ZenviRioException(ex);
				}
			}
		}
	
  /// <summary>
  /// A second call finds obj null and only stores null again. The cast through object lets the
  /// IDisposable test compile whatever CreditMemoLine itself declares.
  /// </summary>
  public void Dispose() {
		if (obj != null && obj is System.IDisposable) {
			((System.IDisposable)(object) obj).Dispose();
	  }
		obj = null;
	}

    /// <summary>
    /// Clones the inner line and wraps the copy in a new item. After Dispose, obj is null and this
    /// throws NullReferenceException.
    /// </summary>
    public object Clone() {
			return new CreditMemoItem((App.Transactions.CreditMemoLine)obj.Clone());
    }

    /// <summary>
    /// EditorBrowsable Never hides the method from IntelliSense. When the line lacks
    /// IDescriptiveProps, and also after Dispose, when obj is null, an empty array is returned
    /// rather than null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((Object) obj is App.Transactions.IDescriptiveProps) {
        return ((App.Transactions.IDescriptiveProps) ((Object) obj)).GetDescriptiveProps();
      }
      return new string[0];
    }

    /// <summary>
    /// Falls back to false when the line lacks IDescriptiveProps or has been disposed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if ((Object) obj is App.Transactions.IDescriptiveProps) {
        return ((App.Transactions.IDescriptiveProps) ((Object) obj)).GetShouldSerialize();
      }
      return false;
    }
  
} }
