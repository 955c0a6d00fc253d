/*
 * Client-side tunnel list that adds nothing to the base list; both constructors only forward to
 * the base class.
 */
using SBConstants;
using SBCryptoProv;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBX509;
using SBUtils;
using SBSSHCommon;

namespace SBSSHClient
{
    /// <summary>
	/// <b>TElSSHClientTunnelList</b> lists SSH client tunnels.
	/// </summary>
	public class TElSSHClientTunnelList : SBSSHCommon.TElSSHTunnelList
	{
		public TElSSHClientTunnelList(SBBaseClasses.Component AOwner) : base(AOwner)
		{
		}
		public TElSSHClientTunnelList() : base()
		{


		}
	}
}
