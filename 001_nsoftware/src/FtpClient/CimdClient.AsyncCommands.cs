/*
 * Maps numeric command ids to display names and issues the client's async protocol commands. Most
 * commands start with a _DZb call (argument -1, 0 or 1). Those that check _9DF then take one of
 * two paths. With value 0 they fill a CimdPacket field by field and send it through _0fA with a
 * numeric command id. With value 1 they build a CimdMessage, await _CrD and hand the reply to
 * _apD. The remaining commands build a CimdMessage directly or call _kTe without checking _9DF.
 */
using System;
namespace FtpClient
{
	partial class CimdClient : SessionBase
	{
		private string GetCommandName(int commandId)
		{
			string name = "";

			// An id with ResponseBit set names the same command with " Response" appended, so id 4
			// plus that bit yields SubmitSmName followed by " Response".
			bool isResponse = ((commandId & ResponseBit) == ResponseBit);
			if(isResponse)
			{
				commandId &= ~(ResponseBit);
			}

			switch(commandId)
			{
				case 0:
					name = NoOperationName;
					break;
				case 1:
					name = BindReceiverName;
					break;
				case 2:
					name = BindTransmitterName;
					break;
				case 3:
					name = QuerySmName;
					break;
				case 4:
					name = SubmitSmName;
					break;
				case 5:
					name = DeliverSmName;
					break;
				case 6:
					name = UnbindName;
					break;
				case 7:
					name = ReplaceSmName;
					break;
				case 8:
					name = CancelSmName;
					break;
				case 9:
					name = BindTransceiverName;
					break;
				case 21:
					name = EnquireLinkName;
					break;
				case 33:
					name = SubmitMultiName;
					break;
				case 259:
					name = DataSmName;
					break;
				// Ids outside the listed values still get the " Response" suffix when the bit was
				// set.
				default:
					name = "Unrecognized command";
					break;
			}

			if(isResponse)
			{
				name += " Response";
			}

			return name;
		}

		public async System.Threading.Tasks.Task BindAsReceiverAsync()
		{
			_DZb(0);
			_KeF = new CimdPacket();
			_KeF._YHG(this._1dh);
			_KeF._YHG(this._FrA);
			_KeF._YHG(this._pD);
			_KeF._WvG(_NIc[this._t3G]);
			_KeF._Std(this._Bd);
			_KeF._Std(this._6Xf);
			_KeF._YHG(this._3Ui);
			// _JJI picks the command id: 0 sends 9, 1 sends 2 and 2 sends 1; any other value
			// builds the packet but sends nothing.
			switch (this._JJI)
			{
				case 0:
					await _0fA(9, this._KeF);
					break;
				case 1:
					await _0fA(2, this._KeF);
					break;
				case 2:
					await _0fA(1, this._KeF);
					break;
			}
		}

		private System.Threading.Tasks.Task<string> SendRequestAsync(ConfigLine request)
		{
			return base._Tgi(request);
		}

		private System.Threading.Tasks.Task CloseAsync(bool force)
		{
			return base._Nwb(force);
		}

		public async System.Threading.Tasks.Task CancelSMAsync(string messageId)
		{
			_DZb(-1);
			// Values of _9DF other than 0 and 1 do nothing after the _DZb call.
			if (this._9DF == 0)
			{
				_KeF = new CimdPacket();
				_KeF._YHG(_hBD[this._t4H]);
				_KeF._YHG(messageId);
				_KeF._Std(this._Bd);
				_KeF._Std(this._6Xf);
				_KeF._YHG(this._VwB());
				_KeF._Std(this._3hb);
				_KeF._Std(this._tkf);
				_KeF._YHG(this._jXA(0).GetAddress());

				await _0fA(8, this._KeF);
			}
			else if (this._9DF == 1)
			{
				await _u4D(messageId);
			}
		}

		public async System.Threading.Tasks.Task EnquireLinkAsync()
		{
			_DZb(-1);
			if (this._9DF == 0)
			{
				// Command 21 is sent with a null packet, so no body fields are written.
				await _0fA(21, null);
			}
			else if (this._9DF == 1)
			{
				await _l3G();
			}
		}

		public async System.Threading.Tasks.Task LoginAsync()
		{
			CimdMessage request;

			_DZb(1);
			// With a non-empty _8x, _mDE is awaited repeatedly until _HcI returns a non-negative
			// result; the loop has no other exit.
			if ((this._8x != null) && (this._8x.Length > 0))
			{
				_PTG();
				while (this._Eog._HcI(StringUtil._1Xg(this._8x)) < 0)
				{
					await _mDE();
				}
			}

			// _u9e is cleared before the login request is built.
			this._u9e.Clear();
			request = new CimdMessage(1, this._8y());
			request.WriteTextField(10, this._1dh);
			request.WriteTextField(11, this._FrA);
			request.WriteNumericField(12, this._z9D);
			_apD(await _CrD(request, false), true);
		}

		public async System.Threading.Tasks.Task UnbindAsync()
		{
			CimdMessage reply;

			_DZb(1);
			reply = await _kTe(2, true);
			if (reply != null)
			{
				_apD(reply, true);
			}
		}

		public async System.Threading.Tasks.Task AddRecipientAsync(string address, int type)
		{
			// The limit is 255 entries: at 254 one more is accepted, and the next call throws.
			if (this._3ag.Count < 255)
			{
				DestinationAddress recipient = new DestinationAddress(address, type);
				this._3ag.Add(recipient);
			}
			else
			{
				String message = "Cannot add recipient: already reached max recipient count.";
				throw new OAuthException(_5yb, message);
			}
		}

		public async System.Threading.Tasks.Task CancelCimdMessageAsync(string address)
		{
			CimdMessage request = new CimdMessage(6, this._8y());

			// Null or empty address writes 1 to _GGE. A colon after index 0 writes 2 and splits at
			// the first colon into field 21 and _pgF. A colon at index 0 or no colon writes 0 and
			// the whole address to field 21.
			if ((address == null) || (address.Length <= 0))
			{
				request.WriteNumericField(_GGE, 1);
			}
			else if (address.IndexOf(":", StringComparison.Ordinal) > 0)
			{
				request.WriteNumericField(_GGE, 2);
				int separator = address.IndexOf(":", StringComparison.Ordinal);
				request.WriteTextField(21, StringUtil._q0h(address, 0, separator));
				request.WriteTextField(_pgF, StringUtil._tvh(address, separator + 1));
			}
			else
			{
				request.WriteNumericField(_GGE, 0);
				request.WriteTextField(21, address);
			}

			_apD(await _CrD(request, false), true);
		}

		public async System.Threading.Tasks.Task QuerySMAsync(string messageId)
		{
			CimdMessage reply;
			string reference;
			int status;
			int flags;

			_DZb(-1);
			reference = "";
			status = 0;
			flags = 0;

			if (this._9DF == 0)
			{
				_KeF = new CimdPacket();
				_KeF._YHG(messageId);
				_KeF._Std(this._Bd);
				_KeF._Std(this._6Xf);
				_KeF._YHG(this._VwB());

				// Response values are read in fixed order (two texts, then two numbers), so
				// swapping these reads would mismatch fields.
				CimdPacket response = await _0fA(3, this._KeF);
				messageId = response._dLc();
				reference = response._dLc();
				status = response._J4F();
				flags = response._J4F();
			}
			else if (this._9DF == 1)
			{
				// The id must hold a colon after its first character; a missing or leading colon
				// throws before any request is sent.
				if ((messageId == null) || (messageId.IndexOf(":", StringComparison.Ordinal) <= 0))
				{
					throw new OAuthException(_csD, "Invalid CIMD2 message id. Format is <Destination address>:<Service centre time stamp>.");
				}

				CimdMessage request = new CimdMessage(4, this._8y());

				int separator = messageId.IndexOf(":", StringComparison.Ordinal);
				request.WriteTextField(21, StringUtil._q0h(messageId, 0, separator));
				request.WriteTextField(_pgF, StringUtil._tvh(messageId, separator + 1));

				reply = await _CrD(request, false);
				_apD(reply, true);
				// Unrecognised field codes are skipped so later status, flag and reference fields
				// are still reached.
				while (reply.HasMoreFields())
				{
					int code = reply.ReadFieldCode();
					if (code == _JdI)
					{
						status = reply.ReadErrorCode();
					}
					else if (code == _csb)
					{
						flags = reply.ReadErrorCode();
					}
					else if (code == _Ekf)
					{
						reference = reply.ReadText();
					}
					else
					{
						reply.SkipField();
					}
				}
			}

			// In message mode messageId is passed on unchanged, while status, flags and reference
			// keep their zero/empty defaults if absent.
			_Y0h(messageId, status, flags, reference);
		}

		public async System.Threading.Tasks.Task SendAliveAsync()
		{
			_DZb(1);
			_apD(await _kTe(_uVd, false), true);
		}
	}
}
