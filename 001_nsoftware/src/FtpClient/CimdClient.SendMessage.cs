/*
 * Builds a CimdPacket from the client's fields (header values, destinations, options, the body and
 * optional trailing bytes), then either returns it encoded or sends it. With _rSh false nothing is
 * sent: header words are patched into the bytes and an encoded string is returned. Otherwise, when
 * _PFb is true, _0fA sends it and its reply supplies the returned id and any per-address failures.
 * When _PFb is false, _xli sends it and the send counter is returned. Reconnect picks between _Cug
 * and _Uud.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
    internal partial class CimdClient : SessionBase
    {
        public async Task<string> SendMessageBody(byte[] Buffer, int Capacity)
        {
            _DZb(0);

            if (Buffer.Length > 65535)
                throw new OAuthException(_Iyc, "Message body too long: cannot be longer than " + 65535 + ".");

            _KeF = new CimdPacket();
            _KeF._YHG(CimdClient._hBD[_t4H]);
            _KeF._Std(_Bd);
            _KeF._Std(_6Xf);
            _KeF._YHG(_VwB());

            int Remaining;
            // A lone TypeUnknown destination uses a short form with no count; otherwise a count
            // precedes entries tagged 1 or 2, e.g. unknown then international gives 2,
            // 1,_3hb,_tkf,addr0, 2,addr1. Remaining records which form was used and is later
            // written into the header and passed to the send call.
            if (_3ag.Count == 1 && _jXA(0).GetAddressType() == DestinationAddress.TypeUnknown)
            {
                Remaining = 4;

                _KeF._Std(_3hb);
                _KeF._Std(_tkf);
                _KeF._YHG(_jXA(0).GetAddress());
            }
            else
            {
                Remaining = 33;

                _KeF._Std(_3ag.Count);
                for (int i = 0; i < _3ag.Count; i++)
                {
                    if (_jXA(i).GetAddressType() == DestinationAddress.TypeUnknown)
                    {
                        _KeF._Std(1);
                        _KeF._Std(_3hb);
                        _KeF._Std(_tkf);
                        _KeF._YHG(_jXA(i).GetAddress());
                    }
                    else
                    {
                        _KeF._Std(2);
                        _KeF._YHG(_jXA(i).GetAddress());
                    }
                }
            }

            _KeF._Std(_K8c(Capacity));
            _KeF._Std(_PrB());
            _KeF._Std(_Ed);

            _KeF._YHG(_frb);
            _KeF._YHG(_VKI);

            _KeF._WvG(_NAD());
            _KeF._TXc(_QcG);

            int flags = _84G;
            // Flag 32 is added only when no flags were set and both _tVi and _UDB are true; a
            // nonzero _84G is written unchanged.
            if (flags == 0 && _tVi && _UDB)
                flags |= 32;
            _KeF._Std(flags);

            _KeF._Std(0);

            // Bodies longer than _FjF go into a TLV with tag 1060 after a zero placeholder;
            // shorter ones go through WriteBytes with a one-byte length prefix.
            if (Buffer.Length > _FjF)
            {
                _KeF._Std(0);
                _KeF.WriteTlv(CimdPacket.MessagePayloadTag, Buffer);
            }
            else
            {
                _KeF.WriteBytes(Buffer);
            }

            if (_ThA == 1 && _LOE != null && _LOE.Length > 0)
                _KeF._Ri(_LOE);

            if (_msc.Length > 0)
                //https://support.sap.com/en/product/connectors/ipm.html#section_119249028 Table 18: data_coding == 8
                _KeF._Ri(StringUtil._UtH(StringUtil._e0H(8, _msc)));

            if (!_rSh)
            {
                byte[] ret = _KeF._uyA();
                // Header offsets: 0 holds the packet length, 4 the form value (4 or 33), and 12
                // the counter _BfE, which is post-incremented so each unsent packet gets the next
                // number.
                StringUtil._qte(ret.Length, ret, 0, 4);
                StringUtil._qte(Remaining, ret, 4, 4);
                StringUtil._qte(_BfE++, ret, 12, 4);

                // This encodes the packet bytes with the header words written above.
                return StringUtil._dQC(StringUtil._DOB(8, ret));
            }

            //we are supposedly connected to the server
            if (_PFb)
            {
                CimdPacket result = await _0fA(Remaining, _KeF);
                if (result._FiG() == 0)
                    throw new OAuthException(_GiI, "Server disconnected before responding.");

                _GxA = result._dLc();
                // Only the list form carries a failure list; each failure is reported through _vLd
                // rather than thrown, so the id read into _GxA above is still returned.
                if (Remaining == 33)
                {
                    int i;
                    int count = result._J4F();

                    string address;
                    int status;
                    for (i = 0; i < count; i++)
                    {
                        result._J4F();
                        result._J4F();
                        address = result._dLc();
                        status = result._ZGd();
                        _vLd(_5Oc, "Message submission failed for \"" + address + "\": " + _Vpe(status) + ".");
                    }
                }
            }
            else
            {
                int Position = _BfE;
                await _xli(Remaining, 0, _KeF);
                return Position.ToString();
            }

            return _GxA;
        }

        public async Task Reconnect(bool isConnecting)
        {
            // With false, _Uud runs only when _QjC() is true; otherwise the call does nothing.
            if (isConnecting)
                await _Cug(_1dh, _FrA);
            else if (_QjC())
                await _Uud();
        }
    }
}
