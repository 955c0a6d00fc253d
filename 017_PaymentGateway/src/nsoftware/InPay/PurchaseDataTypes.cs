using System;
using System.Collections;
using System.Collections.Generic;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>A list over an engine's item list; items are wrapped on the way out and unwrapped on the way in.</summary>
  public class EPList<T> : IList<T>, IList where T : class {
    private readonly IList list;
    private readonly bool readOnly;
    private readonly Func<object, T> wrap;
    private readonly Func<T, object> unwrap;

    internal EPList(IList list, bool readOnly, Func<object, T> wrap, Func<T, object> unwrap) {
      this.list = list; this.readOnly = readOnly; this.wrap = wrap; this.unwrap = unwrap;
    }

    private void CheckWritable() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }
    private T Wrap(object o) { return o == null ? null : o as T ?? wrap(o); }
    private object Unwrap(object o) { return o is T ? unwrap((T)o) : o; }

    public T this[int index] { get { return Wrap(list[index]); } set { CheckWritable(); list[index] = Unwrap(value); } }
    object IList.this[int index] { get { return this[index]; } set { this[index] = (T)value; } }
    public int Count { get { return list.Count; } }
    public bool IsReadOnly { get { return readOnly; } }
    public bool IsFixedSize { get { return list.IsFixedSize; } }
    public bool IsSynchronized { get { return list.IsSynchronized; } }
    public object SyncRoot { get { return list.SyncRoot; } }

    public void Add(T item) { CheckWritable(); list.Add(Unwrap(item)); }
    int IList.Add(object item) { CheckWritable(); return list.Add(Unwrap(item)); }
    public void Insert(int index, T item) { CheckWritable(); list.Insert(index, Unwrap(item)); }
    void IList.Insert(int index, object item) { Insert(index, (T)item); }
    public bool Remove(T item) { CheckWritable(); bool found = list.Contains(Unwrap(item)); list.Remove(Unwrap(item)); return found; }
    void IList.Remove(object item) { Remove((T)item); }
    public void RemoveAt(int index) { CheckWritable(); list.RemoveAt(index); }
    public void Clear() { CheckWritable(); list.Clear(); }
    public bool Contains(T item) { return list.Contains(Unwrap(item)); }
    bool IList.Contains(object item) { return list.Contains(Unwrap(item)); }
    public int IndexOf(T item) { return list.IndexOf(Unwrap(item)); }
    int IList.IndexOf(object item) { return list.IndexOf(Unwrap(item)); }
    public void CopyTo(T[] array, int index) { foreach (T item in this) array[index++] = item; }
    void ICollection.CopyTo(Array array, int index) { foreach (T item in this) array.SetValue(item, index++); }
    public IEnumerator<T> GetEnumerator() { foreach (object o in list) yield return Wrap(o); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  /// <summary>One line item of the Level 3 addendum.</summary>
  public class EPLineItem : ICloneable {
    private readonly Shipment obj;
    public EPLineItem() : this(new Shipment()) {}
    internal EPLineItem(Shipment obj) { this.obj = obj; }
    internal Shipment Unwrap() { return obj; }

    public string CommodityCode { get { return obj.GetCommodityCode(); } set { obj.SetCommodityCode(value); } }
    public string Description { get { return obj.GetDescription(); } set { obj.SetDescription(value); } }
    public string DiscountAmount { get { return obj.GetDiscountAmount(); } set { obj.SetDiscountAmount(value); } }
    public string DiscountRate { get { return obj.GetDiscountRate(); } set { obj.SetDiscountRate(value); } }
    public string Name { get { return obj.GetName(); } set { obj.SetName(value); } }
    public string ProductCode { get { return obj.GetProductCode(); } set { obj.SetProductCode(value); } }
    public int Quantity { get { return obj.GetQuantity(); } set { obj.SetQuantity(value); } }
    public bool Taxable { get { return obj.GetTaxable(); } set { obj.SetTaxable(value); } }
    public string TaxAmount { get { return obj.GetTaxAmount(); } set { obj.SetTaxAmount(value); } }
    public string TaxRate { get { return obj.GetTaxRate(); } set { obj.SetTaxRate(value); } }
    public string TaxType { get { return obj.GetTaxType(); } set { obj.SetTaxType(value); } }
    public string Total { get { return obj.GetTotal(); } set { obj.SetTotal(value); } }
    public string UnitCost { get { return obj.GetUnitCost(); } set { obj.SetUnitCost(value); } }
    public string Units { get { return obj.GetUnits(); } set { obj.SetUnits(value); } }
    public object Clone() { return new EPLineItem((Shipment)obj.Clone()); }
  }

  public sealed class EPLineItemList : EPList<EPLineItem> {
    internal EPLineItemList(IList list, bool readOnly) : base(list, readOnly, o => new EPLineItem((Shipment)o), w => w.Unwrap()) {}
  }

  /// <summary>An additional name/value field sent with the request.</summary>
  public class EPSpecialField : ICloneable {
    private readonly CodedValue obj;
    public EPSpecialField() : this(new CodedValue()) {}
    public EPSpecialField(string name, string value) : this(new CodedValue(name, value)) {}
    internal EPSpecialField(CodedValue obj) { this.obj = obj; }
    internal CodedValue Unwrap() { return obj; }
    public string Name { get { return obj.GetCode(); } set { obj.SetCode(value); } }
    public string Value { get { return obj.GetDescription(); } set { obj.SetDescription(value); } }
    public object Clone() { return new EPSpecialField((CodedValue)obj.Clone()); }
  }

  public sealed class EPSpecialFieldList : EPList<EPSpecialField> {
    internal EPSpecialFieldList(IList list, bool readOnly) : base(list, readOnly, o => new EPSpecialField((CodedValue)o), w => w.Unwrap()) {}
  }

  public class Level3ErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    internal string Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class InPayLevel3Exception : Exception {
    private readonly int code;
    internal InPayLevel3Exception(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  public class Level2ErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    internal string Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class InPayLevel2Exception : Exception {
    private readonly int code;
    internal InPayLevel2Exception(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }
}
