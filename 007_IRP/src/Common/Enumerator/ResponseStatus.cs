/*
 * Response result codes; XmlEnum makes XML serialization write each member as its digit, for
 * example SUCCESS as "0".
 */
using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
	public enum ResponseStatus
	{
		[XmlEnum("0")]
		SUCCESS,
		[XmlEnum("1")]
		FATAL_FAILURE,
		[XmlEnum("2")]
		SERVICE_FAILURE,
		[XmlEnum("3")]
		REQUEST_FAILURE,
		[XmlEnum("4")]
		ACCESS_FAILURE,
		[XmlEnum("5")]
		APPLICATION_FAILURE,
		[XmlEnum("6")]
		INTERNAL_FAILURE,
		[XmlEnum("7")]
		RECOVERABLE_FAILURE
	};
}
