/*
 * Defines an abstract transport control that implements IElTransport. Subclasses must supply Open,
 * DataAvailable, Close and GetActive.
 */
using SBBaseClasses;
using SBMath;
using SBUtils;
using SBBCrypt;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace SBBaseClasses
{
	public abstract class TElTransportControlBase : TSBControlBase, IElTransport
	{
		public abstract void Open();
		
		public abstract void DataAvailable();
		
		public abstract void Close(bool Silent);
		
		public abstract bool GetActive();
		
		protected internal TElTransportControlBase() : base()
		{
			return;
		}
		
		/// <summary>
		/// Passes rtk unchanged to the TSBControlBase constructor.
		/// </summary>
		protected internal TElTransportControlBase(string rtk) : base(rtk)
		{
			return;
		}
		
	}
	
}
