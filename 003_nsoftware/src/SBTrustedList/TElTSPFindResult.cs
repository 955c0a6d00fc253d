/*
 * Immutable result record that pairs a TElTSLTSPType with a TElTSLTSPService and a match flag, all
 * set in the constructor and exposed read-only.
 */
using SBRDN;
using SBX509;
using SBCustomCertStorage;
using SBTrustedList;
using SBTrustedListCore;
using SBASN1;
using SBASN1Tree;

namespace SBTrustedList
{
	internal class TElTSPFindResult : SBBaseClasses.TSBDisposableBase
	{
		protected TElTSLTSPType FTSP;
		protected TElTSLTSPService FTSPService;
		protected bool FMatched;

		public TElTSPFindResult(TElTSLTSPType ATSP, TElTSLTSPService ATSPService, bool AMatched)
		{
			FTSP = ATSP;
			FTSPService = ATSPService;
			FMatched = AMatched;
		}

        public override void Destroy()
		{
			// Only the references are cleared; the referenced objects are not destroyed here.
			FTSP = null;
			FTSPService = null;
			base.Destroy();
		}

		public TElTSLTSPType TSP { get { return FTSP; } }

		public TElTSLTSPService TSPService { get { return FTSPService; } }

		public bool Matched { get { return FMatched; } }
	}
}
