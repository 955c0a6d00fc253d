/*
 * Content-type strings for timestamp queries and responses, shared as internal constants in the
 * assembly.
 */
namespace Core {

#pragma warning disable 1591

internal class TimestampMimeTypes
{
	public const string QueryContentType = "application/timestamp-query"; 
	public const string ResponseContentType = "application/timestamp-response"; 
} // TimestampMimeTypes


#pragma warning restore 1591

} // namespace Core
