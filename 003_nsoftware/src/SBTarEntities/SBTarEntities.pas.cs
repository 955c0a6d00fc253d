using System.Runtime.CompilerServices;

using SBConstants;
using SBZlib;
using SBStrUtils;
using SBTar;
using SBUtils;
using SBTypes;
using SBStringList;

namespace SBTarEntities
{
//type
	
	public delegate void TSBTarArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);
} // namespace SBTarEntities
