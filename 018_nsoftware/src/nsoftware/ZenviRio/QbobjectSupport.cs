// Written from their callers (absent from the part): the Qbobject component's exception, the
// character-set helper of its event args, and its Results list (one result per object element of the parsed response, the engine's ResponsePart).
using System.Collections;
using System.Collections.Generic;
using App.Transactions;

namespace nsoftware.ZenviRio {
	[System.Serializable()]
	public class ZenviRioQbobjectException : ZenviRioException {
		protected ZenviRioQbobjectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioQbobjectException(NativeException e) : base(e) { }
	}

	/// <summary>Character-set conversion of the event texts.</summary>
	internal static class ZenviRioUtils {
		/// <summary>The canonical name of a character set.</summary>
		public static string GetCharset(string name) {
			return System.Text.Encoding.GetEncoding(name).WebName;
		}

		/// <summary>Reads a text taken as single bytes again in the given character set.</summary>
		public static string ConvertString(string text, string charset) {
			return System.Text.Encoding.GetEncoding(charset).GetString(System.Text.Encoding.GetEncoding(28591).GetBytes(text));
		}
	}

	/// <summary>One object of a response: its name and its XML.</summary>
	public class QBObjectResult {
		private readonly ResponsePart obj;
		internal QBObjectResult(ResponsePart obj) { this.obj = obj; }
		public string ObjectName { get { return obj.GetName(); } }
		public string Aggregate { get { return obj.GetBody(); } }
	}

	/// <summary>The results of the last response, wrapped as they are read.</summary>
	public sealed class QBObjectResultList : IEnumerable<QBObjectResult> {
		private readonly IList m_List;
		internal QBObjectResultList(IList list, bool readOnly) { m_List = list; }
		public int Count { get { return m_List.Count; } }
		public QBObjectResult this[int index] { get { return (QBObjectResult)Wrap(m_List[index]); } }
		private static object Wrap(object o) { return new QBObjectResult((ResponsePart)o); }
		public IEnumerator<QBObjectResult> GetEnumerator() { return new QBObjectResultEnumerator(m_List.GetEnumerator(), Wrap); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
