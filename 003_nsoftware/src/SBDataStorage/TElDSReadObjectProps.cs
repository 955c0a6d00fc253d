/*
 * Bundles the destination stream, the storage object, an untyped data value and a security handler
 * for one read of an object. All four are set once in the constructor and exposed read-only
 * afterwards.
 */
using System.IO;

using SBBaseClasses;

namespace SBDataStorage
{
	internal class TElDSReadObjectProps : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal Stream FDestStream;
		
		protected internal TElCustomDataStorageObject FObj;
		
		protected internal object FData;
		
		protected internal TElCustomDataStorageSecurityHandler FHandler;
		
		public TElDSReadObjectProps(Stream DestStream, TElCustomDataStorageObject Obj, object Data, TElCustomDataStorageSecurityHandler Handler)
		{
			FDestStream = DestStream;
			FObj = Obj;
			FData = Data;
			FHandler = Handler;
		}
		
		public Stream DestStream
		{
			get
			{
				return FDestStream;
			}
		}
		
		public TElCustomDataStorageObject Obj
		{
			get
			{
				return FObj;
			}
		}
		
		public object Data
		{
			get
			{
				return FData;
			}
		}

		public TElCustomDataStorageSecurityHandler Handler
		{
			get
			{
				return FHandler;
			}
		}
		
	}
}
