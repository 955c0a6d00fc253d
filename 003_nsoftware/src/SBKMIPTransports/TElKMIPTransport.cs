using System;
using System.IO;
using System.Collections.Generic;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBKMIPConstants;
#if SBDEBUG
#endif
using SBCustomCertStorage;
using SBConstants;
using SBX509;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using SBUtils;

namespace SBKMIPTransports
{
    public abstract class TElKMIPTransport : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBSharedResource.TElSharedResource FSharedResource;

            protected internal string FBaseURL;

            protected internal string FReasonPhrase;

            protected internal TSBKMIPGetResponseEvent FOnGetResponse;

            public abstract int PerformRequest(System.IO.Stream Request);
            public string BaseURL
            {
                get { return FBaseURL; }
                set { FBaseURL = value; }
            }

            public string ReasonPhrase
            {
                get { return FReasonPhrase; }
            }

            public  event TSBKMIPGetResponseEvent OnGetResponse{
            	add {
            		FOnGetResponse = System.Delegate.Combine(FOnGetResponse, value) as TSBKMIPGetResponseEvent;
            	}
            	
            	remove {
            		FOnGetResponse = System.Delegate.Remove(FOnGetResponse, value) as TSBKMIPGetResponseEvent;
            	}
            }
            protected internal TElKMIPTransport()
            {
            }
    }
}
