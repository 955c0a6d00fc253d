/*
 * Declares socket enums for IP version preference and shutdown direction. It also declares
 * callbacks for secondary socket states, DNS resolution results, socket status and SOCKS
 * negotiation.
 */
using SBDNSSECTypes;

namespace SBSocket
{
//type
	public enum TElIPAddressVersionPreference
	{
		avpNoPreference,
		avpIPv4,
		avpIPv6
	}

	public enum TElShutdownDirection
	{
		sdReceive,
		sdSend,
		sdSendAndReceive
	}

	/// <summary>
	/// AbortConnect is by ref, so the handler can stop the connect attempt for the reported State.
	/// </summary>
	public delegate void TElSocketSecondaryEvent(object Sender, TElSocket Socket, int State, ref bool AbortConnect);

	public delegate void TSBDNSResolveEvent(object Sender, string HostName, TElDNSResourceRecordSet Response, int ResolveResult, byte SecurityStatus);

	public delegate void TSBSocketStatusEvent(object Sender, int SocketEvent, string Comment);

	/// <summary>
	/// The handler picks from AuthMethods by writing AuthMethod, or sets Cancel instead.
	/// </summary>
	public delegate void TSBSocksAuthMethodChooseEvent(object Sender, int[] AuthMethods, ref int AuthMethod, ref bool Cancel);

	public delegate void TSBSocksAuthPasswordEvent(object Sender, string Username, string Password, ref bool Accept);

	/// <summary>
	/// Allow is by ref and decides whether the connect to DestHost and DestPort proceeds.
	/// </summary>
	public delegate void TSBSocksConnectEvent(object Sender, string DestHost, int DestPort, ref bool Allow);
} // namespace SBSocket
