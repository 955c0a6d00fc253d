using System;
using SBUtils;
using SBJSON;

using SBJWCrypto;
using SBJAdES;

using ArrayList = SBLists.ArrayList;

namespace SBJAdESCore
{
	/// <summary>
    /// A list of <see cref="TElJAdESCertificateValue"/> objects
    /// </summary>
    /// <remarks><see cref="TElJAdESCertificateValue"/> objects in the list may by accessed using <see cref="Items"/> zerro-indexed property.
    /// </remarks>
    public class TElJAdESCustomCertificateValues : TElJAdESBaseArray
    {
        /// <summary>
        /// Owns every item it holds: Delete, Clear and Destroy free the items, so callers must not
        /// free an item after adding it.
        /// </summary>
        internal ArrayList FItems;

        internal int GetCount()
	    {
			int result = FItems.Count;
		    return result;
	    }

        public TElJAdESCertificateValue GetItem(int Index)
        {
            TElJAdESCertificateValue result;
		    // Negative or too-large indexes raise the error here rather than the list's own
		    // exception, so callers see one error code for bad indexes.
		    if ((Index >= 0) && (Index < FItems.Count))
            {
		    	result = FItems[Index] as TElJAdESCertificateValue;
            }

		    else
            {
		    	throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
            }

		    return result;
	    }
		
		/// <summary>
		/// Creates the instance of the <see cref="TElJAdESCustomCertificateValues"/> class.
		/// </summary>
        public TElJAdESCustomCertificateValues() : base()
        {
            FItems = new ArrayList();
        }

		/// <summary>
		/// Destroys the instance of the <see cref="TElJAdESCustomCertificateValues"/> class.
		/// </summary>
        public override void Destroy()
        {
            // Items are freed before the list itself, otherwise they would be left unreleased once
            // FItems is gone.
            Clear();
            object tmpFItems = FItems;
            SBUtils.__Global.FreeAndNil(ref tmpFItems);
            FItems = (ArrayList)tmpFItems;

				base.Destroy();
		}
		
		/// <summary>
		/// Adds new <see cref="TElJAdESCertificateValue"/> object to the list.
		/// </summary>
		/// <param name="AItem">New <see cref="TElJAdESCertificateValue"/> object.</param>
		/// <returns>Index of added object.</returns>
        /// <remarks>Do not use this method to modify objects already added to the list. The newly added object shall not be disposed manually.</remarks>
        public int Add(TElJAdESCertificateValue AItem)
        {
            int result;
		    // A null item is not stored; -1 tells the caller nothing was added, so the list never
		    // holds null entries.
		    if (AItem != null)
            {
		    	result = FItems.Add(AItem);
            }

		    else
            {
		    	result = -1;
            }

		    return result;
	    }

		/// <summary>
		/// Inserts new <see cref="TElJAdESCertificateValue"/> object to the list.
		/// </summary>
        /// <param name="Index">Index to insert the object at.</param>
		/// <param name="AItem">New <see cref="TElJAdESCertificateValue"/> object.</param>
		/// <remarks>Do not use this method to modify objects already added to the list. The newly added object shall not be disposed manually.</remarks>
        public void Insert(int Index, TElJAdESCertificateValue AItem)
        {
            // A null item is silently ignored; an out-of-range index is not checked here and is
            // left to the underlying list.
            if (AItem != null)
            {
                FItems.Insert(Index, AItem);
            }
	    }

		/// <summary>
		/// Deletes object from the list.
		/// </summary>
		/// <param name="Index">Index of removed object.</param>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < FItems.Count))
            {
		    	// The item is freed before it leaves the list, so any outside reference to it
		    	// becomes unusable after Delete.
		    	TElJAdESCertificateValue item = FItems[Index] as TElJAdESCertificateValue;
                object tmpItem = item;
                SBUtils.__Global.FreeAndNil(ref tmpItem);
                item = (TElJAdESCertificateValue)tmpItem;
				FItems.RemoveAt(Index);
            }

		    else
            {
		    	throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
            }
        }

		/// <summary>
		/// Removes all objects from the list.
		/// </summary>
        public override void Clear()
        {
            TElJAdESCertificateValue item;
            int K;
            for (K = 0; K <= FItems.Count - 1; K++)
            {
                item = FItems[K] as TElJAdESCertificateValue;
                // The slot is cleared before the item is freed so the list never holds a freed
                // object, even briefly.
                FItems[K] = null;
                object tmpItem = item;
                SBUtils.__Global.FreeAndNil(ref tmpItem);
                item = (TElJAdESCertificateValue)tmpItem;
            }

            FItems.Clear();
		}
        
        public override bool IsEmpty()
        {
		    bool result = (FItems.Count == 0);
		    return result;
	    }
		
		/// <summary>
		/// Loads a list of <see cref="TElJAdESCertificateValue"/> objects from JSON representation.
        /// </summary>
		/// <remarks>A JSON-encoded array that represents a list of <see cref="TElJAdESCertificateValue"/> objects.</remarks>
		/// <param name="JSON">A JSON-encoded data to load the list from.</param>
        /// <param name="Version">Version of the JAdES standard.</param>
		/// <remarks>The newly added objects shall not be disposed manually.</remarks>
        public override void LoadFromJSON(TElJsonArray JSON, Int16 Version)
        {
            // Old content is dropped first, so a failed load leaves only the items read before the
            // failing entry.
            Clear();

            // The check follows Clear, so a null array still empties the list before throwing.
            if (JSON == null)
            {
                throw new EElJAdESError(738566, "No JSON array available.");
            }

            TElJAdESCertificateValue item;
            int i;
            for (i = 0; i <= JSON.Length - 1; i++)
            {
                item = new TElJAdESCertificateValue();
                try
                {
                    // Each array element must be an object; a failing element is freed here and
                    // the error rethrown, keeping partly built items out of the list.
                    item.LoadFromJSON(JSON.GetObject(i), Version);
                    FItems.Add(item);
                }

                catch (System.Exception)
                {
                    object tmpItem = item;
                    SBUtils.__Global.FreeAndNil(ref tmpItem);
                    item = (TElJAdESCertificateValue)tmpItem;
                    throw;
                }
            }
        }
		
		/// <summary>
		/// Saves a list of <see cref="TElJAdESCertificateValue"/> objects into the JSON-encoded representation.
		/// </summary>        
		/// <remarks>A JSON array that represents a list of <see cref="TElJAdESCertificateValue"/> objects.</remarks>
        /// <param name="Version">Version of the JAdES standard.</param>
        /// <returns>JSON array containing the serialized data.</returns>
        public override TElJsonArray SaveToJSON(Int16 Version)
	    {
		    int i;		    
            // An empty list yields an empty JSON array, not null.
            TElJsonArray result = new TElJsonArray();
            for (i = 0; i <= FItems.Count - 1; i++)
		    {
                result.Append((FItems[i] as TElJAdESCertificateValue).SaveToJSON(Version));
			}
			return result;
        }
		
		/// <summary>
		/// Retrieves the number of entries in the list.
		/// </summary>
		/// <value>The number of entries in the list.</value>
        public int Count { get { return this.GetCount(); } }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElJAdESCertificateValue this[int Index] { get { return this.GetItem(Index); } }
    }
}
