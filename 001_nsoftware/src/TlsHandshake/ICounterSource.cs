/*
 * Internal source of a tick count, read as a long through GetElapsedTicks.
 */
namespace TlsHandshake {
internal interface ICounterSource {
	long GetElapsedTicks();
}
}
