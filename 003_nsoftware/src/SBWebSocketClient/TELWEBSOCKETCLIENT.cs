/*
 * Runs the client side of a WebSocket connection on top of a TElSSLClient control held in the
 * inherited FControl field. Sending, closing and reading data all go through GetClient, which
 * throws an exception for any other control type. Both constructors set Mode to 0. In that mode,
 * an incoming masked message ends the connection before the base class sees it. The MetaClass
 * singleton creates instances and produces random connection keys.
 */
namespace SBWebSocketClient {
using System;
using SBSSLCommon;
using SBWebSocketCommon;
using SBSSLClient;

public class TElWebSocketClient : TElWebSocketBase
{
	protected internal TElSSLClient GetClient()
	{
		// Every send, close and DataAvailable call passes through this type check before reaching
		// the control.
		if (!(FControl is TElSSLClient))
			throw new EElWebSocketException("Wrong control type. Must be an instance of TElSSLClient.");
		TElSSLClient result = (FControl as TElSSLClient);
		return result;
	}

	protected internal override void OptionNotFound()
	{
		throw new EElWebSocketException("Server requested unsupported protocol or extension");
	}

	protected internal override void ProcessMsg(TElWebSocketMessage Msg)
	{
		TElWebSocketClient _ = this;
		// In Mode 0 a masked message is not handed to the base class. Instead the connection is
		// closed with code 1002, which the WebSocket standard defines as a protocol error.
		if (_.Mode == 0 && Msg.Mask)
		{
			_.DoCloseConnection(false, 1002);
			return;
		}
		base.ProcessMsg(Msg);
	}

	protected internal override void IntDoSend(byte[] Buffer)
	{
		TElWebSocketClient _ = this;
		_.GetClient().SendData(Buffer);
	}

	protected internal override void IntCloseControl(bool Silent)
	{
		TElWebSocketClient _ = this;
		_.GetClient().Close(Silent);
	}

	public TElWebSocketClient() : 
		base()
	{
		TElWebSocketClient _ = this;
		_.Mode = 0;
	}

	public TElWebSocketClient(TElSSLClass Control) : 
		base(Control)
	{
		TElWebSocketClient _ = this;
		_.Mode = 0;
	}

	public void DataAvailable()
	{
		TElWebSocketClient _ = this;
		_.GetClient().DataAvailable();
	}

	public static string CreateWebSocketKey()
	{
		return GenerateRandomKey(TElWebSocketClient.MetaClass.Instance);
	}

	public class MetaClass : TElWebSocketBase.MetaClass
	{
		public static readonly TElWebSocketClient.MetaClass Instance;

		protected internal  MetaClass()
			: base()
		{
		}

		static MetaClass()
		{
			Instance = new TElWebSocketClient.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElWebSocketClient);
		}

		public override object @new()
		{
			return new TElWebSocketClient();
		}

		public override object @new(TElSSLClass Control)
		{
			return new TElWebSocketClient(Control);
		}

		public virtual string CreateWebSocketKey()
		{
			TElWebSocketClient.MetaClass _ = this;
			return TElWebSocketClient.GenerateRandomKey(_);
		}
	}

	public override TElWebSocketBase.MetaClass GetMetaClass()
	{
		return TElWebSocketClient.MetaClass.Instance;
	}

	public static string GenerateRandomKey(TElWebSocketClient.MetaClass _Self)
	{
		byte[] RandomBytes = null;
		// Sixteen random bytes are generated and Base64-encoded, and the byte buffer is released
		// before the string is returned.
		SBUtils.__Global.SetLength(ref RandomBytes, 16);
		int Length = RandomBytes != null ? RandomBytes.Length : 0;
		SBRandom.__Global.SBRndGenerate(ref RandomBytes, Length);
		string result = SBEncoding.__Global.Base64EncodeArray(RandomBytes, false);
		SBUtils.__Global.ReleaseArray(ref RandomBytes);
		return result;
	}
}

}
