/*
 * Helpers for FtpSession that send commands and read the reply text kept in _Bzi, mostly starting
 * at offset 4 or between double quotes. Several wrappers turn any exception into a default of
 * false, 0 or an empty string. InitializeAsync replaces the helper objects and resets the session
 * flags.
 */
using System;
using System.Threading.Tasks;
using Annotations;

namespace FtpClient
{
	internal partial class FtpSession : ImapSessionBase
	{
		private async Task<bool> CheckPendingAsync()
		{
			if (!IsReady())
			{
				await _Zmg();
			}

			// _EIg is set to -1 only for this check; the finally block restores it, even on an
			// exception or an early return.
			int _SavedState = _EIg;
			_EIg = -1;

			try
			{
				await _mDE();
				await _EUF();
				// True only if _dNh collected entries; _dNh is cleared afterwards either way.
				return _dNh.Count > 0;
			}
			catch (Exception)
			{
			}
			finally
			{
				OnError(null);
				_dNh.Clear();
				_EIg = _SavedState;
			}

			return false;
		}

		private async Task<long> ReceiveCountAsync()
		{
			try
			{
				return await _gBb();
			}
			catch (Exception)
			{
				return 0;
			}
		}

		private async Task<long> ParseLongAsync()
		{
			await ExecuteAsync(_k7C);
			// A non-numeric reply throws here, since this method catches nothing.
			return long.Parse(StringUtil._tvh(_Bzi, 4));
		}

		private async Task<string> GetStringResultAsync()
		{
			try
			{
				return await _0sf();
			}
			catch (Exception)
			{
				return "";
			}
		}

		private async Task<string> DecodeStringAsync()
		{
			string _RetVal = "";

			await ExecuteAsync(_btd);
			_RetVal = StringUtil._tvh(_Bzi, 4);

			if (_Srb != null && (_Srb.Length > 0))
			{
				_RetVal = _UQe(_RetVal);
			}

			return _RetVal;
		}

		private async Task<string> GetCurrentDirectoryAsync()
		{
			if (IsReady())
			{
				CurrentCommand = "";
				await _RJf("PWD");
				int _iStart = 0;
				// The scan starts just past the first quote; with no quote, both indexes reach the
				// length.
				while (_iStart < _Bzi.Length)
				{
					if (_Bzi[_iStart++] == '"')
					{
						break;
					}
				}
				int _iEnd = _iStart;
				while (_iEnd < _Bzi.Length)
				{
					if (_Bzi[_iEnd] == '"')
					{
						break;
					}
					_iEnd++;
				}
				CurrentCommand = StringUtil._q0h(_Bzi, _iStart, _iEnd);
			}

			return CurrentCommand;
		}

		private async Task InitializeAsync()
		{
			_Dgd = new DeferredOperation(this, _tFf);
			if (_UWg != null)
			{
				// The old TransferSession is released before it is replaced.
				_UWg.ReleaseResources(true);
				_UWg = null;
			}
			_UWg = new TransferSession(this, _tFf);

			_Lxh(21);
			_4S(Defaults._Bai);
			await _C2f(true);
			ReportProgress(60);

			BusyState = 0;
			ResultCode = 0;
			_aoB = false;
			_Klc = true;
			_Q9 = false;
			_N2A = true;
			_iuG = _HAf = false;
			_wuE = false;
			_FtH = true;
			_WUG = false;
			_Aei = false;
			_dHD = false;
			_k7E(true);

			_jKd();
			_Y5b("");
		}

		private async Task WaitAsync()
		{
			await ExecuteAsync(0);
		}
	}
}
