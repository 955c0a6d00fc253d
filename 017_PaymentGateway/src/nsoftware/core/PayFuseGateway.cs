	/*
	 * Fills the fields inherited from ibp50i9 with PayFuse's constants: a code number, an HTTPS
	 * host with an explicit port 443, and fixed string tables.
	 */
	using System;

	namespace nsoftware.core {
		internal class PayFuseGateway : ibp50i9 {
			public PayFuseGateway() : base() {
					this.a = 27;
					this.b = "https://xmlic.payfuse.com:443";
					this.c = new string[28] {"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""};
					// Each entry except slot 8, which is "NULL", is a full path under
					// /EngineDocList/EngineDoc. Most point into Transaction/CardProcResp, but slot
					// 9 reads MessageList/Message/Text.
					this.d = new string[10] {"/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/CcErrCode", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/CcReturnMsg", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/AuthCode", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/AvsRespCode", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/Id", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/HostRefNum", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/Cvv2Resp", "/EngineDocList/EngineDoc/OrderFormDoc/Transaction/CardProcResp/ProcReturnCode", "NULL", "/EngineDocList/EngineDoc/MessageList/Message/Text"};
					this.e = new string[0];
					// e is empty, so f is 0 pairs.
					this.f = 0;
					this.g = new string[7] {"Auth", "PreAuth", "PostAuth", "Credit", "Void", "NULL", "NULL"};
					this.h = new string[1];
					// Only the first two slots are filled ("1" and "4"); the rest are null
					// references.
					this.i = new string[4] {"1", "4", null, null};
					this.j = new string[4] {"0", "1", "3", "2"};
					this.k = new string[2] {"P", "Y"};
			}
		}
	}
