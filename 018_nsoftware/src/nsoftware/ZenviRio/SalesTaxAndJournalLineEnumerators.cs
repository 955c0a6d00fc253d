/*
 * Adapts an untyped IEnumerator into typed SalesTaxItem and JournalLine sequences, passing each
 * raw element through a supplied wrap delegate whenever Current is read. MoveNext and Reset
 * forward directly to the inner enumerator.
 */
namespace nsoftware.ZenviRio {
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using App.Transactions;

public class SalesTaxItemEnumerator: IEnumerator<SalesTaxItem>
{
	private WrapDelegate Wrap;
	private IEnumerator m_Enumerator = null;


	internal SalesTaxItemEnumerator(IEnumerator enumerator, WrapDelegate wrap)
	{
		m_Enumerator = enumerator;
		Wrap = wrap;
	}
	/// <summary>
	/// Null elements skip Wrap and come back as null, so the delegate only sees non-null values.
	/// </summary>
	protected object WrapHelper(object o) {
		return o == null ? null : Wrap(o);
	}
	public SalesTaxItem Current
	{
		get { return (SalesTaxItem)WrapHelper(m_Enumerator.Current); }
	}

	object IEnumerator.Current
	{
		get { return WrapHelper(m_Enumerator.Current); }
	}

	public bool MoveNext()
	{
		return m_Enumerator.MoveNext();
	}

	public void Reset()
	{
		m_Enumerator.Reset();
	}

	/// <summary>
	/// Only drops the reference without disposing the inner enumerator; any later call throws
	/// NullReferenceException.
	/// </summary>
	public void Dispose() {
		m_Enumerator = null;
	}
}
public class JournalLineEnumerator: IEnumerator<JournalLine>
{
	private WrapDelegate Wrap;
	private IEnumerator m_Enumerator = null;


	internal JournalLineEnumerator(IEnumerator enumerator, WrapDelegate wrap)
	{
		m_Enumerator = enumerator;
		Wrap = wrap;
	}
	protected object WrapHelper(object o) {
		return o == null ? null : Wrap(o);
	}
	public JournalLine Current
	{
		// Wrap runs on every read, so reading Current twice calls it twice.
		get { return (JournalLine)WrapHelper(m_Enumerator.Current); }
	}

	object IEnumerator.Current
	{
		get { return WrapHelper(m_Enumerator.Current); }
	}

	public bool MoveNext()
	{
		return m_Enumerator.MoveNext();
	}

	public void Reset()
	{
		m_Enumerator.Reset();
	}

	public void Dispose() {
		m_Enumerator = null;
	}
}
} // namespace
