/*
 * Keeps an ordered list of TElXMLObject items that it owns: Clear and Delete free the items they
 * remove, and Destroy clears before freeing the list itself. Index reads go through GetObjects,
 * which throws EElXMLSecurityError for indices outside 0 to Count - 1.
 */
using System;

namespace SBXMLSig {
	public class TElXMLObjectList : SBBaseClasses.TSBDisposableBase {
		
		protected internal SBLists.ArrayList FObjects;
		
		protected internal int GetCount() {
			int result = FObjects.Count;
			return result;
		}

		
		protected internal TElXMLObject GetObjects(int Index) {
			TElXMLObject result;
			if ((Index >= 0) && (Index < Count)) {
				result = FObjects[Index] as TElXMLObject;
			}
			else {
				throw new SBXMLDefs.EElXMLSecurityError(0xB1003, "Index out of bounds ({0}).", Index);
			}

			return result;
		}

		public TElXMLObjectList() {
			FObjects = new SBLists.ArrayList();
		}

		public override void Destroy() {
			Clear();
			object objects = FObjects;
			SBUtils.__Global.FreeAndNil(ref objects);
			FObjects = (SBLists.ArrayList) objects;
			base.Destroy();
		}

		/// <summary>
		/// Null is not stored; the call returns -1 instead of a position.
		/// </summary>
		public int Add(TElXMLObject AObject) {
			int result;
			if (AObject != null) {
				result = FObjects.Add(AObject);
			}
			else {
				result = -1;
			}

			return result;
		}

		/// <summary>
		/// Frees each item before emptying the list, so items added here must not be freed
		/// elsewhere.
		/// </summary>
		public void Clear() {
			int i;
			int last = FObjects.Count - 1;
			i = 0;
			if (i <= last) {
				last++;
				do {
					(FObjects[i] as TElXMLObject).Free();
					FObjects[i] = null;
					i++;
				} while (i != last);
			}

			FObjects.Clear();
		}

		public void Delete(int Index) {
			if ((Index >= 0) && (Index < Count)) {
				(FObjects[Index] as TElXMLObject).Free();
				FObjects.RemoveAt(Index);
			}
			else {
				throw new SBXMLDefs.EElXMLSecurityError(0xB1003, "Index out of bounds ({0}).", Index);
			}

		}

		/// <summary>
		/// Null is ignored silently; the index is passed on to the list without a check here.
		/// </summary>
		public void Insert(int Index, TElXMLObject AObject) {
			if (AObject != null) {
				FObjects.Insert(Index, AObject);
			}

		}

		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public TElXMLObject this[int Index]
		{
			get {
				return GetObjects(Index);
			}
		}

		/// <summary>
		/// Named accessor that matches the indexer; both share the bounds check in GetObjects.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElXMLObject get_ObjectsDefault(int Index) {
			return GetObjects(Index);
		}

		public int Count {
			get {
				return GetCount();
			}
		}
	}
}
