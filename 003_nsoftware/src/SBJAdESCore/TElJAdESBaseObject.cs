using System;
using SBBaseClasses;
using SBJSON;

namespace SBJAdESCore
{
	/// <summary>
	/// Base of the JAdES header objects that serialize to a JSON object (written from its 23 subclasses:
	/// each overrides Clear, IsEmpty, LoadFromJSON and SaveToJSON).
	/// </summary>
	public abstract class TElJAdESBaseObject : TSBDisposableBase
	{
		public TElJAdESBaseObject() : base()
		{
		}

		public abstract void Clear();

		public abstract bool IsEmpty();

		public abstract void LoadFromJSON(TElJsonObject JSON, short Version);

		public abstract TElJsonObject SaveToJSON(short Version);
	}

	/// <summary>
	/// Base of the JAdES header objects that serialize to a JSON array (written from its subclasses).
	/// </summary>
	public abstract class TElJAdESBaseArray : TSBDisposableBase
	{
		public TElJAdESBaseArray() : base()
		{
		}

		public abstract void Clear();

		public abstract bool IsEmpty();

		public abstract void LoadFromJSON(TElJsonArray JSON, short Version);

		public abstract TElJsonArray SaveToJSON(short Version);
	}
}
