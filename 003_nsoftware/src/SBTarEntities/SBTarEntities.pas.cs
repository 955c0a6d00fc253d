using System.Runtime.CompilerServices;

using SBArrayBuilder;
using SBConstants;
using SBZlib;
using SBGZIP;
using SBIOStreams;
using SBStringTree;
using SBStrUtils;
using SBTar;
using SBUtils;
using SBStringUtils;
using SBTypes;
using SBStringList;

namespace SBTarEntities
{
//type
	
	public delegate void TSBTarArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);
} // namespace SBTarEntities
