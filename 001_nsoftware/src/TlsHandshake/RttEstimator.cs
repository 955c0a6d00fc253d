/*
 * Keeps smoothed RTT, variance, latest and minimum samples for probe timeouts and
 * persistent-congestion checks. A smoothed value of 0 means no sample yet, so getters then return
 * defaults of 333 and 166.
 */
using Common;
using System;

namespace TlsHandshake {
	internal class RttEstimator {
		private int _smoothedRtt;
		private int _rttVariance;
		private int _latestRtt;
		private int _minRtt = int.MaxValue;
		private const int InitialRtt = 333;
		private long _firstSampleTime;
		public void UpdateRtt(int sample, int ackDelay) {
			if (_firstSampleTime == 0L) {
				_firstSampleTime = Clock.GetTicks();
			}
			_latestRtt = sample;
			if (sample < _minRtt) {
				_minRtt = sample;
			}
			if (_smoothedRtt == 0) {
				_smoothedRtt = sample;
				// A zero first sample leaves smoothed RTT at 0, so the next sample seeds again.
				_rttVariance = sample / 2;
				return;
			}
			// The ack delay is removed only if the result stays above the minimum RTT.
			if (_minRtt + ackDelay < _latestRtt) {
				sample = _latestRtt - ackDelay;
			}
			// Example: smoothed 100, sample 140 and variance 50 give smoothed (700 + 140) / 8 =
			// 105, deviation 35 and variance (150 + 35) / 4 = 46 in integer division.
			_smoothedRtt = (7 * _smoothedRtt + sample) / 8;
			int deviation = Math.Abs(_smoothedRtt - sample);
			_rttVariance = (3 * _rttVariance + deviation) / 4;
		}
		public long GetProbeTimeout(long maxAckDelay) {
			// With no samples and a max ack delay of 25 this is 333 + 664 + 25 = 1022; the
			// variance term is at least 1.
			return (long)GetSmoothedRtt() + Math.Max(4 * GetRttVariance(), 1) + maxAckDelay;
		}
		public int GetSmoothedRtt() {
			if (_smoothedRtt == 0) {
				return 333;
			}
			return _smoothedRtt;
		}
		public int GetRttVariance() {
			if (_smoothedRtt == 0) {
				return 166;
			}
			return _rttVariance;
		}
		public int GetLatestRtt() {
			return _latestRtt;
		}
		public long GetFirstRttSampleTime() {
			return _firstSampleTime;
		}
		public override string ToString() {
			return "[RTT]: min_rtt(" + _minRtt.ToString() + "), smoothed_rtt(" + _smoothedRtt.ToString() + "), rttvar(" + _rttVariance.ToString() + "), latest_rtt(" + _latestRtt.ToString() + ")";
		}
	}
}
