/*
 * Provides a TCP-forwarding subsystem handler that connects outward as a client. Initialize
 * creates one TElSocket and stores it both in FClientSocket and in the base's FSocket.
 * SocketConnect aims that socket at Host and Port and connects within FTimeout, and NFinalize
 * frees it. Initialize must run before SocketConnect, or FClientSocket is still null.
 */
using System;
using SBSocket;
using SBSSHHandlers;
using SBSSHCommon;
using SBUtils;

namespace SBSSHForwardingHandlers
{
public class TElClientTCPForwardingSSHSubsystemHandler : TElTCPForwardingSSHSubsystemHandler
{
	internal TElSocket FClientSocket;

	protected internal override void SocketConnect()
	{
		TElClientTCPForwardingSSHSubsystemHandler handler = this;
		FClientSocket.Address = handler.Host;
		FClientSocket.Port = handler.Port;
		FClientSocket.Connect(FTimeout);
	}

	protected internal override void Initialize()
	{
		base.Initialize();
		FClientSocket = new TElSocket();
		// Sharing the one object lets base-class code that reads FSocket drive this client socket.
		FSocket = FClientSocket;
	}

	protected internal override void NFinalize()
	{
		// FreeAndNil takes an object by ref, so the field goes through a local, and the cast
		// writes back whatever the call leaves there.
		object socket = FClientSocket;
		__Global.FreeAndNil(ref socket);
		FClientSocket = (TElSocket)socket;
	}

	public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	public new class MetaClass : TElTCPForwardingSSHSubsystemHandler.MetaClass
	{
		/// <summary>
		/// Single shared instance, built once by the static constructor below.
		/// </summary>
		public static readonly TElClientTCPForwardingSSHSubsystemHandler.MetaClass Instance;

		protected internal MetaClass()
		{
		}

		public override Type ActualType()
		{
			return typeof(TElClientTCPForwardingSSHSubsystemHandler);
		}

		/// <summary>
		/// Factory that builds the handler for a given tunnel connection and Delayed flag.
		/// </summary>
		public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
		{
			return new TElClientTCPForwardingSSHSubsystemHandler(Connection, Delayed);
		}

		public override object @new()
		{
			return new TElClientTCPForwardingSSHSubsystemHandler();
		}

		static MetaClass()
		{
			Instance = new TElClientTCPForwardingSSHSubsystemHandler.MetaClass();
		}
	}

	public TElClientTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
		: base(Connection, Delayed)
	{
	}

	public TElClientTCPForwardingSSHSubsystemHandler()
	{
	}
}
}
