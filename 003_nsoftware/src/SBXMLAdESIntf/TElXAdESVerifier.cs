/*
 * Reads the XAdES qualifying properties of an XML signature held by an XML verifier processor and
 * checks the time-stamps and signing certificates they carry. Load takes the signature parts from
 * the processor, works out the XAdES version and form, and gathers matching signing certificates.
 * It also pulls in qualifying properties referenced from outside through an event and fills six
 * lists of time-stamp infos, one per category. Validate runs the time-stamp checks through a
 * shared ValidationContext, which caches the certified time of each covered node along with the
 * certificates and revocation data extracted from it, and then validates the signing certificate's
 * chain at a moment that a valid time-stamp may move earlier. The Add methods pass a category code
 * to AddUnsignedPropertiesTimestamp, and the Extract methods also walk the nested verifiers built
 * for referenced properties.
 */
using System;
using System.Collections.Generic;
using SBTSPClient;

namespace SBXMLAdESIntf
{
    /// <summary>
    /// Holds one signature's qualifying properties between Load and Validate. Most state is rebuilt
    /// by Load and by ReloadUnsignedSignatureProperties, so Load must run again after the signature
    /// or CertStorage changes.
    /// </summary>
    public class TElXAdESVerifier : SBXMLAdESIntf.TElXAdESProcessor
	{
		/// <summary>
		/// Set only by the public Load. Validate returns invalid with reason 2 unless this is a
		/// TElXMLVerifier, and LoadPKICache adds its signer certificate to the cache.
		/// </summary>
		protected internal SBXMLSec.TElXMLProcessor FVerifier;
		/// <summary>
		/// Optional external certificates that Load searches for matches against the signing
		/// certificate IDs. Destroy does not free it.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Version 1 signing certificate IDs, taken from the signed signature properties in Load;
		/// Destroy only drops the reference.
		/// </summary>
		protected internal SBXMLAdES.TElXMLCertIDList FCertIDs;
		/// <summary>
		/// V2 signing certificate IDs, taken the same way as FCertIDs and searched the same way
		/// during Load.
		/// </summary>
		protected internal SBXMLAdES.TElXMLCertIDListV2 FCertIDV2s;
		/// <summary>
		/// The signature time-stamp chosen by LoadUnsignedSignatureProperties because its covered
		/// data names the SignatureValue element. ClearTSPInfos resets it to null, and the
		/// Timestamp property exposes it.
		/// </summary>
		protected internal SBTSPClient.TElClientTSPInfo FTSPInfo;
		/// <summary>
		/// Each of these six lists holds TElClientTSPInfo objects for one category. A list is
		/// filled from its V1 element list first and then from its V2 list, and CheckTimestamp
		/// relies on that order to map a list index back to a timestamp element. ClearTSPInfos
		/// frees the entries.
		/// </summary>
		protected internal SBLists.ArrayList FIndividualDataObjectsTSPInfos;
		protected internal SBLists.ArrayList FAllDataObjectsTSPInfos;
		protected internal SBLists.ArrayList FSignatureTSPInfos;
		protected internal SBLists.ArrayList FRefsOnlyTSPInfos;
		protected internal SBLists.ArrayList FSigAndRefsTSPInfos;
		protected internal SBLists.ArrayList FArchiveTSPInfos;
		/// <summary>
		/// Lowest time of the valid signature, sig-and-refs and archive time-stamps seen by
		/// InternalValidateTimestamps; DateTime.MinValue means none yet. Validate uses it to move
		/// the chain validation moment back.
		/// </summary>
		protected internal DateTime FCertifiedSigningTime;
		/// <summary>
		/// Latest valid archive time-stamp time, or DateTime.MinValue when none was validated.
		/// </summary>
		protected internal DateTime FLastArchivalTime;
		/// <summary>
		/// Objects kept for referenced qualifying properties: retrieved documents marked as owned,
		/// parsed TElXMLQualifyingProperties and nested verifiers.
		/// ClearQualifyingPropertiesReferenceObjects frees all of them.
		/// </summary>
		protected internal SBLists.ArrayList FQualPropRefObjects;
		/// <summary>
		/// Supplies the XML for each qualifying properties reference URI; without a handler
		/// LoadReferencedProperties loads nothing.
		/// </summary>
		protected internal SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent FOnRetrieveQualifyingProperties;
		/// <summary>
		/// Raised before each time-stamp check; the handler can mark the data as not ready, which
		/// skips the check, or turn off chain validation for that time-stamp.
		/// </summary>
		protected internal SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent FOnTimestampValidationStart;
		/// <summary>
		/// Raised with the outcome of a time-stamp check, including entries the start handler
		/// skipped and entries that failed.
		/// </summary>
		protected internal SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent FOnTimestampValidationResult;
		/// <summary>
		/// Frees every time-stamp info in the six lists, empties the lists and resets the certified
		/// and archival times. The next LoadUnsignedSignatureProperties therefore starts from empty
		/// lists, and no info is freed twice.
		/// </summary>
		protected internal void ClearTSPInfos()
		{
			FTSPInfo = null;
			int I;
            int stopIndex;

			stopIndex = FIndividualDataObjectsTSPInfos.Count - 1;
			I = 0;

			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FIndividualDataObjectsTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					// The slot is nulled right after Free so no freed object stays reachable
					// through the list before Clear.
					FIndividualDataObjectsTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FIndividualDataObjectsTSPInfos.Clear();
			stopIndex = FAllDataObjectsTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FAllDataObjectsTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					FAllDataObjectsTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FAllDataObjectsTSPInfos.Clear();
			stopIndex = FSignatureTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FSignatureTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					FSignatureTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FSignatureTSPInfos.Clear();
			stopIndex = FRefsOnlyTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FRefsOnlyTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					FRefsOnlyTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FRefsOnlyTSPInfos.Clear();
			stopIndex = FSigAndRefsTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FSigAndRefsTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					FSigAndRefsTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FSigAndRefsTSPInfos.Clear();
			stopIndex = FArchiveTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					(FArchiveTSPInfos[I] as SBTSPClient.TElClientTSPInfo).Free();
					FArchiveTSPInfos[I] = null;
					I++;
				}
				while (I != stopIndex);
			}
			FArchiveTSPInfos.Clear();
			// MinValue is the "not yet certified" marker that Validate and the validation helpers
			// test for.
			FCertifiedSigningTime = DateTime.MinValue;
			FLastArchivalTime = DateTime.MinValue;
		}
		
		/// <summary>
		/// Checks one time-stamp info against the element it came from. It finds which list holds
		/// Info, by reference, and its index there, then maps that index to a timestamp element. It
		/// then resolves the nodes that element covers and lets the element run its own check.
		/// Returns false when Info belongs to no list, no element matches, the document has no
		/// root, the element type does not fit the version, or the version is outside 1 to 4.
		/// </summary>
		protected internal bool CheckTimestamp(SBTSPClient.TElClientTSPInfo Info, SBLists.ArrayList TimestampedNodes)
		{
			bool result = false;

			SBXMLAdES.TElXMLCustomTimestampList TS = null, TSV2 = null;
			SBXMLAdES.TElXMLCustomTimestamp CustomTS;
			SBXMLAdES.TElXMLTimestamp TS1;
			SBXMLAdES.TElXMLTimestamp_v1_2_2 TS1_2_2;
			SBXMLAdES.TElXMLGenericTimestamp TS141;
			SBXMLAdES.TElXMLGenericTimestampList TS141List;
			SBXMLCore.TElXMLDOMElement DocumentElement;
			int I, P;
            int stopIndex;
            // Info's index in its list, -1 while not found. It is later narrowed to an index
            // inside one element and then reused as a loop counter.
            int UnsignedPropertiesIndex = -1;
			// Despite its name, this holds a category code: 16 individual data objects, 8 all data
			// objects, 1 signature, 2 refs-only, 3 sig-and-refs and 7 archive. Codes 64, 65 and
			// 103 mark the V2 and V1.4.1 lists. Codes 1, 2, 3, 7, 64 and 65 are the same numbers
			// the Add methods pass to AddUnsignedPropertiesTimestamp.
			int UnsignedSignatureProperties = 0;
			string Id = null;
			SBXMLCore.TElXMLNodeSet TSReferencedNodes = null;
			
			UnsignedPropertiesIndex = -1; TS = null; UnsignedSignatureProperties = 0;
			TSReferencedNodes = null;
			
			// The lists are searched in a fixed order and the first match wins. Each later search
			// runs only while UnsignedPropertiesIndex is still negative.
			stopIndex = FIndividualDataObjectsTSPInfos.Count - 1;
			I = 0;
			if (I <= stopIndex)
            {
				stopIndex++;
                do
                {
                    // Matches by object identity, not by contents, so only infos held in this
                    // verifier's own lists are found.
                    if ((object)(FIndividualDataObjectsTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
                    {
						TS = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IndividualDataObjectsTimestamps;
						UnsignedSignatureProperties = 16;
						UnsignedPropertiesIndex = I;
						break;
					}
					I++;
				}
				while (I != stopIndex);
			}
			if (UnsignedPropertiesIndex < 0)
            {
				stopIndex = FAllDataObjectsTSPInfos.Count - 1;
				I = 0;
				if (I <= stopIndex)
                {
					stopIndex++;
					do
					{
						if ((object)(FAllDataObjectsTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
						{
							TS = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.AllDataObjectsTimestamps;
							UnsignedSignatureProperties = 8;
							UnsignedPropertiesIndex = I;
							break;
						}
						I++;
					}
					while (I != stopIndex);
				}
			}
			if (UnsignedPropertiesIndex < 0)
            {
				stopIndex = FSignatureTSPInfos.Count - 1;
				I = 0;
				if (I <= stopIndex)
                {
					stopIndex++;
					do
					{
						if ((object)(FSignatureTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
						{
							TS = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps;
							UnsignedSignatureProperties = 1;
							UnsignedPropertiesIndex = I;
							break;
						}
						I++;
					}
					while (I != stopIndex);
				}
			}
			if (UnsignedPropertiesIndex < 0)
            {
				stopIndex = FRefsOnlyTSPInfos.Count - 1;
				I = 0;
				if (I <= stopIndex)
                {
					stopIndex++;
					do
					{
						if ((object)(FRefsOnlyTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
						{
							// Refs-only infos come from two element lists, so both are kept; the
							// second is used only when the index runs past the first.
							TS = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps;
							TSV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2;
							UnsignedSignatureProperties = 2;
							UnsignedPropertiesIndex = I;
							break;
						}
						I++;
					}
					while (I != stopIndex);
				}
			}
			if (UnsignedPropertiesIndex < 0)
            {
				stopIndex = FSigAndRefsTSPInfos.Count - 1;
				I = 0;
				if (I <= stopIndex)
                {
					stopIndex++;
					do
					{
						if ((object)(FSigAndRefsTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
						{
							TS = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps;
							TSV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2;
							UnsignedSignatureProperties = 3;
							UnsignedPropertiesIndex = I;
							break;
						}
						I++;
					}
					while (I != stopIndex);
				}
			}
			if (UnsignedPropertiesIndex < 0)
            {
				stopIndex = FArchiveTSPInfos.Count - 1;
				I = 0;
				if (I <= stopIndex)
                {
					stopIndex++;
					do
					{
						if ((object)(FArchiveTSPInfos[I] as SBTSPClient.TElClientTSPInfo) == (object)Info)
						{
							TS = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestamps;
							TSV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestampsV141;
							UnsignedSignatureProperties = 7;
							UnsignedPropertiesIndex = I;
							break;
						}
						I++;
					}
					while (I != stopIndex);
				}
			}
			// Info does not belong to any list of this verifier.
			if (UnsignedPropertiesIndex < 0)
            {
				return result;
			}
			
			CustomTS = null;
			// Generic lists can hold several time-stamp infos per element, so the flat list index
			// is walked down by each element's TimestampInfoCount. Example: with counts 2 and 1
			// and index 2, the first element has 2 <= 2, which leaves index 0 at element 1; that
			// element's count 1 is greater than 0, so element 1 is chosen.
			if (TS is SBXMLAdES.TElXMLGenericTimestampList)
            {
				TS141List = TS as SBXMLAdES.TElXMLGenericTimestampList;
				I = 0;
				while ((I < TS141List.Count) && (TS141List[I].TimestampInfoCount <= UnsignedPropertiesIndex))
				{
					UnsignedPropertiesIndex -= TS141List[I].TimestampInfoCount;
					I ++;
				}
				if (I < TS141List.Count)
                {
					CustomTS = TS141List[I];
				}
				else
                {
                    // The index lies past every element of the first list, so the remainder is
                    // looked up in the second list, in the same order in which
                    // LoadUnsignedSignatureProperties appended them. The code is switched to 64,
                    // 65 or 103 to mark the second-list element for the unsigned-property step
                    // below.
                    TS141List = TSV2 as SBXMLAdES.TElXMLGenericTimestampList;
					I = 0;
					while ((I < TS141List.Count) && (TS141List[I].TimestampInfoCount <= UnsignedPropertiesIndex))
					{
						UnsignedPropertiesIndex -= TS141List[I].TimestampInfoCount;
						I ++;
					}
					if (I < TS141List.Count)
                    {
						CustomTS = TS141List[I];
						if (UnsignedSignatureProperties == 2)
                        {
							UnsignedSignatureProperties = 64;
						}
						else if (UnsignedSignatureProperties == 3)
                        {
							UnsignedSignatureProperties = 65;
						}
						else if (UnsignedSignatureProperties == 7)
                        {
							UnsignedSignatureProperties = 103;
						}
					}
				}
			}
			else if (UnsignedPropertiesIndex < TS.Count)
            {
				// Older list types map one info to each element, so the index is used directly; an
				// index past the end leaves CustomTS null.
				CustomTS = TS[UnsignedPropertiesIndex];
			}
			if (CustomTS == null)
            {
				return result;
			}
			
			// Covered URIs are resolved against the root of the document that holds the qualifying
			// properties.
			DocumentElement = FQualifyingProperties.XMLElement.OwnerDocument.DocumentElement;
			if (DocumentElement == null)
            {
				return result;
			}

			int P1__stop;
			int P2__stop;

            // Versions 1 and 2 have their own element types, while 3 and 4 share the generic type;
            // any other version leaves result false.
            switch (FXAdESVersion)
            {
				case 1:
                    if (!(CustomTS is SBXMLAdES.TElXMLTimestamp))
                    {
						return result;
					}
					TS1 = CustomTS as SBXMLAdES.TElXMLTimestamp;
					P1__stop = TS1.HashDataInfos.Count - 1;
					P = 0;
					if (P <= P1__stop)
                    {
						P1__stop++;
						do
						{
							// An empty URI stands for the whole document, so the root element is
							// used. A local URI is resolved by Id, and any other URI leaves
							// URINode as it was.
							if ((TS1.HashDataInfos[P].URI == null ? 0 : TS1.HashDataInfos[P].URI.Length) == 0)
                            {
								TS1.HashDataInfos[P].URINode = DocumentElement;
							}
							else
                            {
                                if (SBXMLUtils.__Global.ExtractIdFromLocalURI(TS1.HashDataInfos[P].URI, out Id) && (((Id != null ? Id.Length : 0) > 0)))
                                {
                                    TS1.HashDataInfos[P].URINode = SBXMLUtils.__Global.FindElementById(DocumentElement, Id);
								}
							}
							if (TimestampedNodes != null && TS1.HashDataInfos[P].URINode != null)
                            {
								TimestampedNodes.Add(TS1.HashDataInfos[P].URINode);
							}
							P++;
						}
						while (P != P1__stop);
					}
					// The element's own CheckTimestamp runs with the URINode values set by the
					// loop above.
					result = TS1.CheckTimestamp(Info, FCryptoProviderManager, null);
					break;
				case 2:
                    if (!(CustomTS is SBXMLAdES.TElXMLTimestamp_v1_2_2))
                    {
						return result;
					}
					TS1_2_2 = CustomTS as SBXMLAdES.TElXMLTimestamp_v1_2_2;
					P1__stop = TS1_2_2.Includes.Count - 1;
					P = 0;
					if (P <= P1__stop)
                    {
						P1__stop++;
						do
						{
							if ((TS1_2_2.Includes[P].URI == null ? 0 : TS1_2_2.Includes[P].URI.Length) == 0)
							{
								TS1_2_2.Includes[P].URINode = DocumentElement;
							}
							else
							{
                                if (SBXMLUtils.__Global.ExtractIdFromLocalURI(TS1_2_2.Includes[P].URI, out Id) && (((Id != null ? Id.Length : 0) > 0)))
                                {
                                    // An include marked as referenced data is first matched
                                    // against this signature's References by ID, and the first
                                    // Reference with that ID is used.
                                    if (TS1_2_2.Includes[P].ReferencedData)
                                    {
                                        P2__stop = FReferences.Count - 1;
                                        // UnsignedPropertiesIndex is not needed once CustomTS is
                                        // known, so it serves as the loop counter over
                                        // FReferences.
                                        UnsignedPropertiesIndex = 0;
                                        if (UnsignedPropertiesIndex <= P2__stop)
										{
											P2__stop++;
											do
											{
												if (FReferences[UnsignedPropertiesIndex].ID == Id)
												{
													TS1_2_2.Includes[P].URIReference = FReferences[UnsignedPropertiesIndex];
													break;
												}
												UnsignedPropertiesIndex++;
											}
											while (UnsignedPropertiesIndex != P2__stop);
										}
									}
                                    // The Id is looked up as an element only when the include is
                                    // not referenced data or no Reference matched. A matched
                                    // include gets no URINode here and so adds nothing to
                                    // TimestampedNodes.
                                    if (!(TS1_2_2.Includes[P].ReferencedData) || !(TS1_2_2.Includes[P].URIReference != null))
									{
										TS1_2_2.Includes[P].URINode = SBXMLUtils.__Global.FindElementById(DocumentElement, Id);
									}
								}
							}
							if (TimestampedNodes != null && TS1_2_2.Includes[P].URINode != null)
							{
								TimestampedNodes.Add(TS1_2_2.Includes[P].URINode);
							}
                            P++;
						}
						while (P != P1__stop);
					}
					result = TS1_2_2.CheckTimestamp(Info, FCryptoProviderManager, null);
					break;
				case 3:
				case 4:
                    if (!(CustomTS is SBXMLAdES.TElXMLGenericTimestamp))
					{
						return result;
					}
					TS141 = CustomTS as SBXMLAdES.TElXMLGenericTimestamp;
					P1__stop = TS141.Includes.Count - 1;
					P = 0;
					if (P <= P1__stop)
                    {
						P1__stop++;
						do
						{
							if ((TS141.Includes[P].URI == null ? 0 : TS141.Includes[P].URI.Length) == 0)
							{
								TS141.Includes[P].URINode = DocumentElement;
							}
							else
							{
                                if (SBXMLUtils.__Global.ExtractIdFromLocalURI(TS141.Includes[P].URI, out Id) && (((Id != null ? Id.Length : 0) > 0)))
                                {
                                    if (TS141.Includes[P].ReferencedData)
                                    {
                                        P2__stop = FReferences.Count - 1;
                                        UnsignedPropertiesIndex = 0;
                                        if (UnsignedPropertiesIndex <= P2__stop)
										{
											P2__stop++;
											do
											{
												if (FReferences[UnsignedPropertiesIndex].ID == Id)
												{
													TS141.Includes[P].URIReference = FReferences[UnsignedPropertiesIndex];
													break;
												}
												UnsignedPropertiesIndex++;
											}
											while (UnsignedPropertiesIndex != P2__stop);
										}
									}
                                    if (!(TS141.Includes[P].ReferencedData) || !(TS141.Includes[P].URIReference != null))
									{
										TS141.Includes[P].URINode = SBXMLUtils.__Global.FindElementById(DocumentElement, Id);
									}
								}
							}
							if (TimestampedNodes != null && TS141.Includes[P].URINode != null)
							{
								TimestampedNodes.Add(TS141.Includes[P].URINode);
							}
							P++;
						}
						while (P != P1__stop);
					}

					// With explicit includes, the element checks itself. With none, the covered
					// data is implied by the category and is fed to the element piece by piece
					// below.
					if (TS141.Includes.Count > 0)
                    {
                        result = TS141.CheckTimestamp(Info, FCryptoProviderManager, null);
					}
					else
                    {
						// The step-by-step check gets its crypto provider from the element,
						// because StartTimestampCheck is given no manager.
						TS141.CryptoProviderManager = FCryptoProviderManager;

						// Individual and all data object time-stamps cover signed data only. Every
						// other category also covers unsigned signature properties, which are
						// collected before the check starts so the finally block can free them.
						if (UnsignedSignatureProperties != 16 && UnsignedSignatureProperties != 8)
                        {
							TSReferencedNodes = GetUnsignedObjectsForTimestamping(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, TS141, UnsignedSignatureProperties);
						}

                        try
                        {
							TS141.StartTimestampCheck(Info);
							// Archive codes 7 and 103 both have 7 in their low three bits (103 =
							// 96 + 7), while 64 and 65 give 0 and 1. These archive codes and code
							// 8 feed every signature Reference. Example: 65 & 7 = 1, so
							// sig-and-refs V2 skips this step.
							if ((UnsignedSignatureProperties & 7) == 7 || UnsignedSignatureProperties == 8)
                            {
								I = FReferences.Count - 1;
								UnsignedPropertiesIndex = 0;
                                if (UnsignedPropertiesIndex <= I)
								{
									I++;
									do
									{
										// For all data object time-stamps, the Reference that
										// points at the SignedProperties element is left out. The
										// match uses its resolved node or, when it is unresolved,
										// the element named by its local URI Id.
										if (UnsignedSignatureProperties == 8 && ((object)FReferences[UnsignedPropertiesIndex].URINode == (object)FQualifyingProperties.SignedProperties.XMLElement || (FReferences[UnsignedPropertiesIndex].IsURIResolved() == false && SBXMLUtils.__Global.ExtractIdFromLocalURI(FReferences[UnsignedPropertiesIndex].URI, out Id) && ((Id != null ? Id.Length : 0) > 0) && (object)SBXMLUtils.__Global.FindElementById(DocumentElement, Id) == (object)FQualifyingProperties.SignedProperties.XMLElement)))
										{
											/* do not include signed properties into its own timestamp*/
										}
										else
										{
											TS141.AddTimestampData(FReferences[UnsignedPropertiesIndex]);
										}
										UnsignedPropertiesIndex++;
									}
                                    while (UnsignedPropertiesIndex != I);
								}
							}
							// Unsigned property nodes are added after the references, and they are
							// also reported to TimestampedNodes so that their certified time gets
							// cached.
							if (UnsignedSignatureProperties != 16 && UnsignedSignatureProperties != 8)
                            {
								I = TSReferencedNodes.Count - 1;
								UnsignedPropertiesIndex = 0;
								if (UnsignedPropertiesIndex <= I)
								{
									I++;
									do
									{
										TS141.AddTimestampData(TSReferencedNodes[UnsignedPropertiesIndex]);
										if (TimestampedNodes != null)
										{
											TimestampedNodes.Add(TSReferencedNodes[UnsignedPropertiesIndex]);
										}
										UnsignedPropertiesIndex++;
									}
									while (UnsignedPropertiesIndex != I);
								}
							}
							// The result comes from the element once all data has been added; an
							// exception skips this line but the finally block still frees
							// TSReferencedNodes.
							result = TS141.FinishTimestampCheck();
						}
						finally
                        {
							object tmp = TSReferencedNodes;
                            SBUtils.__Global.FreeAndNil(ref tmp);
                            TSReferencedNodes = (SBXMLCore.TElXMLNodeSet)tmp;
                        }
					}
					break;
			}
			// Reached only when the switch finishes; the early returns above skip this release.
			SBUtils.__Global.ReleaseString(ref Id);
			
			return result;
		}
		
		/// <summary>
		/// Public form that checks the time-stamp without collecting covered nodes.
		/// </summary>
		public bool CheckTimestamp(SBTSPClient.TElClientTSPInfo Info)
		{
			bool result = CheckTimestamp(Info, null);
			return result;
		}
		
		/// <summary>
		/// Resets all derived state and loads it from the given signature parts. Referenced
		/// properties are loaded before the signing certificate search, so nested verifiers
		/// contribute their certificates to it. The time-stamp lists are filled only at the end, so
		/// they are empty during that search. Returns early, leaving version, form and certificates
		/// unset, when there are no qualifying properties.
		/// </summary>
		protected internal void Load(SBXMLAdES.TElXMLQualifyingProperties QProp, SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QPropRefList, SBXMLCore.TElXMLDOMElement SignedInfo, SBXMLCore.TElXMLDOMElement SignatureValue, SBXMLSec.TElXMLKeyInfo KeyInfo, SBXMLSec.TElXMLReferenceList AReferences, object AObjects)
		{
			ClearTSPInfos();
			ClearQualifyingPropertiesReferenceObjects();
			ClearPKICache();
			FQualifyingProperties = QProp;
			// Marks the properties as not owned by this verifier, so it does not free them.
			FOwnQualifyingProperties = false;
			FQualifyingPropertiesReferences = QPropRefList;
			FSignedInfoElement = SignedInfo;
            FSignatureValueElement = SignatureValue;
			FKeyInfo =  KeyInfo;
            FReferences = AReferences;
            FObjects = AObjects;
			FSigningCertificates.Clear();
			// Set before any certificate is added below.
			FSigningCertificates.CryptoProviderManager = FCryptoProviderManager;
            if (FQualifyingProperties == null || FQualifyingProperties.IsEmpty())
            {
				return;
			}
			// A version 3 document that carries any V1.4.1-only content (time-stamp or any
			// validation data, or a V2 or V1.4.1 time-stamp list) is treated as version 4.
			FXAdESVersion = FQualifyingProperties.XAdESVersion;
			SBXMLAdES.TElXMLUnsignedSignatureProperties UnsignedSignatureProperties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			if (FXAdESVersion == 3 && (((UnsignedSignatureProperties.TimeStampValidationDataList != null && UnsignedSignatureProperties.TimeStampValidationDataList.Count > 0) || (UnsignedSignatureProperties.AnyValidationDataList != null && UnsignedSignatureProperties.AnyValidationDataList.Count > 0)) || (UnsignedSignatureProperties.RefsOnlyTimestampsV2 != null && UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0) || (UnsignedSignatureProperties.SigAndRefsTimestampsV2 != null && UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (UnsignedSignatureProperties.ArchiveTimestampsV141 != null && UnsignedSignatureProperties.ArchiveTimestampsV141.Count > 0)))
            {
				FXAdESVersion = 4;
			}
			SBXMLAdES.TElXMLSignedSignatureProperties SignedSignatureProperties = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
			FProductionPlace = SignedSignatureProperties.SignatureProductionPlace;
			FProductionPlaceV2 = SignedSignatureProperties.SignatureProductionPlaceV2;
			FSignerRole = SignedSignatureProperties.SignerRole;
			FSignerRoleV2 = SignedSignatureProperties.SignerRoleV2;

			// With no unsigned signature properties, the form comes from the version alone: 1 for
			// version 1 and 3 otherwise. When those properties exist, they report the form.
			if (FQualifyingProperties.UnsignedProperties.IsEmpty() || FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.IsEmpty())
            {
				if (FQualifyingProperties.XAdESVersion == 1)
                {
					FXAdESForm = 1;
				}
                else
                {
					FXAdESForm = 3;
				}
			}
            else
            {
				FXAdESForm = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XAdESForm;
			}
			// Any V2 signing certificate, production place or signer role switches to the extended
			// form numbering. Form 15 without any V2 sig-and-refs or refs-only time-stamps drops
			// to 14.
			if (!SignedSignatureProperties.IsEmpty() && (!SignedSignatureProperties.SigningCertificateV2.IsEmpty() || FProductionPlaceV2.IsEmpty() == false || FSignerRoleV2.IsEmpty() == false))
            {
                FXAdESForm = SBXMLAdES.__Global.XAdESFormToExtendedForm(FXAdESForm);
				if ((FXAdESForm == 15 && FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count == 0) && FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count == 0)
                {
					FXAdESForm = 14;
				}
			}
			// Without a signature policy identifier, form 3 becomes 2 and form 10 becomes 9.
			if (FXAdESForm == 3 && SignedSignatureProperties.SignaturePolicyIdentifier.IsEmpty())
            {
				FXAdESForm = 2;
			}
			if (FXAdESForm == 10 && SignedSignatureProperties.SignaturePolicyIdentifier.IsEmpty())
            {
				FXAdESForm = 9;
			}
			// FIncluded is a bit mask: 1 signer role, 2 production place, 4 signer role V2, 8
			// production place V2. Example: a V1 signer role plus a V2 production place gives 1 +
			// 8 = 9.
			FIncluded = 0;
			if (FSignerRole.IsEmpty() == false)
            {
				FIncluded ++;
			}
			if (FSignerRoleV2.IsEmpty() == false)
            {
				FIncluded = FIncluded + 4;
			}
			if (FProductionPlace.IsEmpty() == false)
            {
				FIncluded = FIncluded + 2;
			}
			if (FProductionPlaceV2.IsEmpty() == false)
            {
				FIncluded = FIncluded + 8;
			}
			// An implied policy leaves PolicyId null even though a policy identifier element
			// exists.
			if (SignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied)
            {
				FPolicyId = null;
			}
            else
            {
				FPolicyId = SignedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyId;
			}

            // Reading the signing time may throw. Unless the default handler asks for a rethrow,
            // the time becomes DateTime.MinValue and loading continues.
            try
            {
				FSigningTime = SignedSignatureProperties.SignedTimeUTC;
			}
			catch (Exception E)
            {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
					throw;
				}
				FSigningTime = DateTime.MinValue;
			}

			// Must run before the certificate search below, which calls ExtractAllCertificates and
			// so reaches the nested verifiers built here.
			LoadReferencedProperties();
			
			FCertIDs = SignedSignatureProperties.SigningCertificate;
			FCertIDV2s = SignedSignatureProperties.SigningCertificateV2;

            int stopIndex;
            int I;

            // Each certificate in the external storage is added once if it matches either a V1 or
            // a V2 ID; IsPresent stops the second test from adding a duplicate.
            if (SBUtils.__Global.IsAlive(FCertStorage))
            {
                stopIndex = FCertStorage.Count - 1;
                I = 0;
                if (I <= stopIndex){
                    stopIndex++;
                    do {
                        if (FCertIDs.HasCertificate(FCertStorage[I]) >= 0 && FSigningCertificates.IsPresent(FCertStorage[I]) == false) {
                            FSigningCertificates.Add(FCertStorage[I], true);
                        }
                        if (FCertIDV2s.HasCertificate(FCertStorage[I]) >= 0 && FSigningCertificates.IsPresent(FCertStorage[I]) == false) {
                            FSigningCertificates.Add(FCertStorage[I], true);
                        }
                        I ++;
                    } while (I != stopIndex);
                }
            }

            SBCustomCertStorage.TElMemoryCertStorage CertStorage;

            // The signature's own certificates are gathered into a temporary storage and matched
            // only when V1 IDs outnumber the certificates found so far. The finally block frees
            // that storage.
            if (FCertIDs.Count > FSigningCertificates.Count)
            {
				CertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                try
                {
                    ExtractAllCertificates(CertStorage);

                    stopIndex = CertStorage.Count - 1;
                    I = 0;

                    if (I <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            if (FCertIDs.HasCertificate(CertStorage[I]) >= 0 && FSigningCertificates.IsPresent(CertStorage[I]) == false)
                            {
                                FSigningCertificates.Add(CertStorage[I], true);
                            }
                            I++;
                        }
                        while (I != stopIndex);
                    }
                }
                finally
                {
					object Tmp = CertStorage;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
					CertStorage = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                }
            }

            // Same search for V2 IDs. The certificates are gathered again because the first
            // temporary storage has already been freed.
            if (FCertIDV2s.Count > FSigningCertificates.Count)
            {
                CertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
                try
                {
                    ExtractAllCertificates(CertStorage);

					stopIndex = CertStorage.Count - 1;
                    I = 0;
                    if (I <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            if (FCertIDV2s.HasCertificate(CertStorage[I]) >= 0 && FSigningCertificates.IsPresent(CertStorage[I]) == false)
                            {
                                FSigningCertificates.Add(CertStorage[I], true);
                            }
                            I++;
                        }
                        while (I != stopIndex);
                    }
                }
                finally
                {
                    object Tmp = CertStorage;
                    SBUtils.__Global.FreeAndNil(ref Tmp);
                    CertStorage = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                }
            }

            // Fills the six time-stamp lists and FTSPInfo from the unsigned and signed data object
            // properties.
            LoadUnsignedSignatureProperties();

            // If the PKI cache is loaded at this point, it is dropped so that the next
            // LoadPKICache rebuilds it from the newly loaded state.
            if (FCacheLoaded)
            {
                ClearPKICache();
            }
		}
		
		/// <summary>
		/// Public entry. It takes the signature, its references and its objects from an XML
		/// verifier; any other processor type raises an error before any state changes.
		/// </summary>
		public void Load(SBXMLSec.TElXMLProcessor Verifier)
		{
            if (!(Verifier is SBXMLSig.TElXMLVerifier))
            {
				throw new SBXMLDefs.EElXMLAdESError(726295, "Verifier processor expected");
			}
			FVerifier = Verifier;
            SBXMLSig.TElXMLSignature Signature = (Verifier as SBXMLSig.TElXMLVerifier).Signature;
            Load(Signature.QualifyingProperties, Signature.QualifyingPropertiesReferences, Signature.SignedInfo.XMLElement, Signature.SignatureValue.XMLElement, Signature.KeyInfo, (Verifier as SBXMLSig.TElXMLVerifier).References, Signature.Objects);
        }
		
		/// <summary>
		/// Builds the PKI cache only once. The XML verifier's signer certificate, when present and
		/// not already cached, is added and its Source set to 1.
		/// </summary>
		protected internal override void LoadPKICache()
		{
			if (FCacheLoaded)
            {
				return;
			}
			base.LoadPKICache();
            if ((FVerifier != null && (FVerifier is SBXMLSig.TElXMLVerifier)) && ((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate != null && FCachedCertificates.Contains(((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate)) == false))
            {
				// The count before Add is the index the new certificate receives, which is used to
				// tag it.
				int Index = FCachedCertificates.Count;
                FCachedCertificates.Add((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate, true);
				FCachedCertificates[Index].Source = 1;
			}
		}
		
		/// <summary>
		/// Rebuilds after the unsigned properties change. The PKI cache and time-stamp lists are
		/// cleared first, so old infos are freed before new ones are loaded.
		/// </summary>
		protected internal override void ReloadUnsignedSignatureProperties()
		{
			base.ReloadUnsignedSignatureProperties();
			ClearPKICache();
			ClearTSPInfos();
			LoadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Creates time-stamp infos for all six categories and picks the signature time-stamp that
		/// covers the SignatureValue element. It reads FQualifyingProperties without a null check,
		/// so it runs only where Load found qualifying properties.
		/// </summary>
		protected internal void LoadUnsignedSignatureProperties()
		{
			string Id = null;
			SBXMLAdES.TElXMLUnsignedSignatureProperties USP;
			SBXMLAdES.TElXMLCustomTimestampList TSList;
			string S1 = null;
            int I;
            int J;
            int stopIndex, stopIndex1;
            int Index = -1;
            if (FSignatureValueElement != null)
            {
                // Id attribute of the SignatureValue element, which signature time-stamp URIs are
                // compared against.
                Id = FSignatureValueElement["Id"];
            }
            USP = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            LoadTimestampInfos(FIndividualDataObjectsTSPInfos, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IndividualDataObjectsTimestamps);
            LoadTimestampInfos(FAllDataObjectsTSPInfos, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.AllDataObjectsTimestamps);
            LoadTimestampInfos(FSignatureTSPInfos, USP.SignatureTimestamps);
            // The V1 and V2 elements of one category share a list, V1 first; CheckTimestamp walks
            // them in the same order.
            LoadTimestampInfos(FRefsOnlyTSPInfos, USP.RefsOnlyTimestamps);
            LoadTimestampInfos(FRefsOnlyTSPInfos, USP.RefsOnlyTimestampsV2);
            LoadTimestampInfos(FSigAndRefsTSPInfos, USP.SigAndRefsTimestamps);
            LoadTimestampInfos(FSigAndRefsTSPInfos, USP.SigAndRefsTimestampsV2);
            LoadTimestampInfos(FArchiveTSPInfos, USP.ArchiveTimestamps);
            LoadTimestampInfos(FArchiveTSPInfos, USP.ArchiveTimestampsV141);

            // Only signature time-stamps are searched for the covering entry.
            TSList = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps;
            switch (FXAdESVersion)
            {
                // For version 1, the first time-stamp with any hash data URI naming the
                // SignatureValue Id wins. The inner break leaves the URI loop, and the Index check
                // then leaves the outer loop.
                case 1:
                    stopIndex = TSList.Count - 1;
                    I = 0;
                    if (I <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            stopIndex1 = (TSList[I] as SBXMLAdES.TElXMLTimestamp).HashDataInfos.Count - 1;
                            J = 0;
                            if (J <= stopIndex1)
                            {
                                stopIndex1++;
                                do
                                {
                                    if (SBXMLUtils.__Global.ExtractIdFromLocalURI((TSList[I] as SBXMLAdES.TElXMLTimestamp).HashDataInfos[J].URI, out S1) && (S1 == Id))
                                    {
                                        Index = I;
                                        break;
                                    }
                                    J++;
                                }
                                while (J != stopIndex1);
                            }
                            if (Index >= 0)
                            {
                                break;
                            }
                            I++;
                        }
                        while (I != stopIndex);
                    }
                    break;
                // Version 2 performs the same search over each time-stamp's Includes.
                case 2:
                    stopIndex = TSList.Count - 1;
                    I = 0;
                    if (I <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            stopIndex1 = (TSList[I] as SBXMLAdES.TElXMLTimestamp_v1_2_2).Includes.Count - 1;
                            J = 0;
                            if (J <= stopIndex1)
                            {
                                stopIndex1++;
                                do
                                {
                                    if (SBXMLUtils.__Global.ExtractIdFromLocalURI((TSList[I] as SBXMLAdES.TElXMLTimestamp_v1_2_2).Includes[J].URI, out S1) && (S1 == Id))
                                    {
                                        Index = I;
                                        break;
                                    }
                                    J++;
                                }
                                while (J != stopIndex1);
                            }
                            if (Index >= 0)
                            {
                                break;
                            }
                            I++;
                        }
                        while (I != stopIndex);
                    }
                    break;
                // For versions 3 and 4, no URI is compared. If any signature time-stamp has no
                // explicit Includes, Index becomes 0, and the first signature time-stamp info is
                // used.
                case 3:
                case 4:
                    stopIndex = TSList.Count - 1;
                    I = 0;
                    if (I <= stopIndex)
                    {
                        stopIndex++;
                        do
                        {
                            if ((TSList[I] as SBXMLAdES.TElXMLGenericTimestamp).Includes.Count == 0)
                            {
                                Index = 0;
                            }
                            I++;
                        }
                        while (I != stopIndex);
                    }
                    break;
            }
            // The element index is used directly as the index into FSignatureTSPInfos. When
            // nothing matched, FTSPInfo keeps the null set by ClearTSPInfos.
            if ((Index >= 0) && (FSignatureTSPInfos.Count > Index))
            {
                FTSPInfo = (FSignatureTSPInfos[Index] as SBTSPClient.TElClientTSPInfo);
            }
            SBUtils.__Global.ReleaseString(ref Id);
            SBUtils.__Global.ReleaseString(ref S1);
        }
		
		/// <summary>
		/// Frees every object kept for referenced properties and empties the list. Each slot is
		/// nulled before its object is freed, so the list never holds a freed object.
		/// </summary>
		protected internal void ClearQualifyingPropertiesReferenceObjects()
		{
			object Obj;
			int I;
            int stopIndex;
            stopIndex = FQualPropRefObjects.Count - 1;
			I = 0;
            if (I <= stopIndex)
            {
				stopIndex++;
				do
				{
					Obj = FQualPropRefObjects[I];
					FQualPropRefObjects[I] = null;
					object Tmp = (Object) Obj;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Obj = Tmp;
					I ++;
				}
				while (I != stopIndex);
			}
			FQualPropRefObjects.Clear();
		}
		
		/// <summary>
		/// Validates every time-stamp category and combines the results into one validity, which
		/// starts valid and only gets worse. Each category passes its own pair of reason flags, the
		/// first for invalid and the second for incomplete, and these are ORed into Reasons. The
		/// certified signing time and last archival time are updated through ref arguments.
		/// </summary>
		protected internal SBXMLAdESIntf.TSBXAdESValidity InternalValidateTimestamps(ref int Reasons)
		{
			SBXMLAdESIntf.TSBXAdESValidity Result;
			DateTime FirstTime;

			// The context is a struct passed by ref to each helper, so reason flags and a moved
			// validation moment carry over from one category to the next.
			ValidationContext Context = new ValidationContext();
			Context.Verifier = this;
			Context.Reasons = Reasons;
			try
            {
				Result = TSBXAdESValidity.xsvValid;
				FirstTime = DateTime.MinValue;

				// Uses the configured validation moment, or the current UTC time when none is set.
				if (!SBDateUtils.__Global.DateTimeEquals(FValidationMoment, DateTime.MinValue))
                {
					Context.ValidationMoment = FValidationMoment;
				}
                else
                {
					Context.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
				}
				// Legacy order checks categories from data objects to archive; FirstTime is a
				// scratch value for categories whose times are not kept.
				if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                {
					ValidateTimestampList(ref Context, FIndividualDataObjectsTSPInfos, 1, ref Result, ref FirstTime, ref FirstTime, 65536, 131072);
					ValidateTimestampList(ref Context, FAllDataObjectsTSPInfos, 2, ref Result, ref FirstTime, ref FirstTime, 262144, 524288);
					ValidateTimestampList(ref Context, FSignatureTSPInfos, 3, ref Result, ref FCertifiedSigningTime, ref FirstTime, 1048576, 2097152);
					ValidateTimestampList(ref Context, FRefsOnlyTSPInfos, 4, ref Result, ref FirstTime, ref FirstTime, 4194304, 8388608);
					ValidateTimestampList(ref Context, FSigAndRefsTSPInfos, 5, ref Result, ref FCertifiedSigningTime, ref FirstTime, 16777216, 33554432);
					ValidateTimestampList(ref Context, FArchiveTSPInfos, 6, ref Result, ref FCertifiedSigningTime, ref FLastArchivalTime, 67108864, 134217728);
				}
				else
                {
					// The default order validates archive time-stamps first, from the last list
					// entry back to the first. Each valid one can move Context.ValidationMoment
					// back to its time, so the chains of the other time-stamps are checked at that
					// earlier moment. Example: archives at T3 and T5 with a current moment of T9
					// leave ValidationMoment at T3.
					ValidateArchiveTimestamps(ref Context, FArchiveTSPInfos, ref Result, ref FCertifiedSigningTime, ref FLastArchivalTime, 67108864, 134217728);
					ValidateTimestampList(ref Context, FIndividualDataObjectsTSPInfos, 1, ref Result, ref FirstTime, ref FirstTime, 65536, 131072);
					ValidateTimestampList(ref Context, FAllDataObjectsTSPInfos, 2, ref Result, ref FirstTime, ref FirstTime, 262144, 524288);
					ValidateTimestampList(ref Context, FSignatureTSPInfos, 3, ref Result, ref FCertifiedSigningTime, ref FirstTime, 1048576, 2097152);
					ValidateTimestampList(ref Context, FRefsOnlyTSPInfos, 4, ref Result, ref FirstTime, ref FirstTime, 4194304, 8388608);
					ValidateTimestampList(ref Context, FSigAndRefsTSPInfos, 5, ref Result, ref FCertifiedSigningTime, ref FirstTime, 16777216, 33554432);
				}
			}
			finally
            {
				// Copied back in finally, so flags set before an exception still reach the caller.
				Reasons = Context.Reasons;
			}
			
			return Result;
		}

        /// <summary>
        /// Per-run validation state shared by the static helpers: the verifier being validated, the
        /// accumulated reason flags and the moment at which certificate chains are validated.
        /// </summary>
        internal struct ValidationContext
        {
            public TElXAdESVerifier Verifier;
            public int Reasons;
            public DateTime ValidationMoment;
        }

        /// <summary>
        /// Wraps the target storage so that CollectTimestampCertificates can receive it by ref.
        /// </summary>
        internal struct CertificateCollector
        {
            public SBCustomCertStorage.TElCustomCertStorage Certs;
        }

        /// <summary>
        /// True once Load has set non-empty qualifying properties.
        /// </summary>
        protected internal bool GetIsEnabled()
		{
			bool result = FQualifyingProperties != null && !(FQualifyingProperties.IsEmpty());
			return result;
		}
		
		/// <summary>
		/// Returns 0 when FCertIDs is not alive, for example before Load or after Destroy.
		/// </summary>
		protected internal int GetCertIDCount()
		{
			int Result;

			if (SBUtils.__Global.IsAlive(FCertIDs))
            {
				Result = FCertIDs.Count;
			}
			else
            {
				Result = 0;
			}
			return Result;
		}
		
		protected internal int GetCertIDV2Count()
		{
			int Result;

			if (SBUtils.__Global.IsAlive(FCertIDV2s))
            {
				Result = FCertIDV2s.Count;
			}
			else
            {
				Result = 0;
			}
			return Result;
		}
		
		/// <summary>
		/// Only stores the reference. Certificates in it are matched against the signing
		/// certificate IDs at the next Load, not now.
		/// </summary>
		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
            if ((object)FCertStorage != (object)Value)
            {
				FCertStorage = Value;
			}
		}
		
		/// <summary>
		/// These count getters reflect the lists as left by the last Load or reload.
		/// </summary>
		protected internal int GetIndividualDataObjectsTimestampCount()
		{
			int Result = FIndividualDataObjectsTSPInfos.Count;
			return Result;
		}
		
		protected internal int GetAllDataObjectsTimestampCount()
		{
			int Result = FAllDataObjectsTSPInfos.Count;
			return Result;
		}
		
		protected internal int GetSignatureTimestampCount()
		{
			int Result = FSignatureTSPInfos.Count;
			return Result;
		}
		
		protected internal int GetRefsOnlyTimestampCount()
		{
			int Result = FRefsOnlyTSPInfos.Count;
			return Result;
		}
		
		protected internal int GetSigAndRefsTimestampCount()
		{
			int Result = FSigAndRefsTSPInfos.Count;
			return Result;
		}
		
		protected internal int GetArchiveTimestampCount()
		{
			int Result = FArchiveTSPInfos.Count;
			return Result;
		}
		
		/// <summary>
		/// Throws with the offending index when the IDs are not loaded or the index lies outside 0
		/// to Count - 1.
		/// </summary>
		public SBXMLAdES.TElXMLCertID GetCertID(int Index)
		{
			SBXMLAdES.TElXMLCertID Result;

			if (SBUtils.__Global.IsAlive(FCertIDs) == false || Index < 0 || Index >= FCertIDs.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FCertIDs[Index];
			}
			return Result;
		}
		
		public SBXMLAdES.TElXMLCertIDV2 GetCertIDV2(int Index)
		{
			SBXMLAdES.TElXMLCertIDV2 Result;

			if (SBUtils.__Global.IsAlive(FCertIDV2s) == false || Index < 0 || Index >= FCertIDV2s.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FCertIDV2s[Index];
			}
			return Result;
		}
		
		/// <summary>
		/// Each accessor below returns an entry from its list after a bounds check. The infos stay
		/// in this verifier's lists and are freed by the next reload or by Destroy.
		/// </summary>
		public SBTSPClient.TElClientTSPInfo GetIndividualDataObjectsTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;

			if (Index < 0 || Index >= FIndividualDataObjectsTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FIndividualDataObjectsTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		public SBTSPClient.TElClientTSPInfo GetAllDataObjectsTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;

			if (Index < 0 || Index >= FAllDataObjectsTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FAllDataObjectsTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		public SBTSPClient.TElClientTSPInfo GetSignatureTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;
			
			if (Index < 0 || Index >= FSignatureTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FSignatureTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		public SBTSPClient.TElClientTSPInfo GetRefsOnlyTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;

			if (Index < 0 || Index >= FRefsOnlyTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FRefsOnlyTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		public SBTSPClient.TElClientTSPInfo GetSigAndRefsTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;

			if (Index < 0 || Index >= FSigAndRefsTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FSigAndRefsTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		public SBTSPClient.TElClientTSPInfo GetArchiveTimestamp(int Index)
		{
			SBTSPClient.TElClientTSPInfo Result;

			if (Index < 0 || Index >= FArchiveTSPInfos.Count)
            {
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
            else
            {
				Result = FArchiveTSPInfos[Index] as SBTSPClient.TElClientTSPInfo;
			}
			return Result;
		}
		
		/// <summary>
		/// Creates the signing certificate storage and the empty lists that every other method
		/// expects to exist.
		/// </summary>
		public TElXAdESVerifier(SBBaseClasses.Component AOwner) : base()
		{
			FSigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
			// Marks the storage as this verifier's own.
			FOwnSigningCertificates = true;
			FIndividualDataObjectsTSPInfos = new SBLists.ArrayList();
			FAllDataObjectsTSPInfos = new SBLists.ArrayList();
			FSignatureTSPInfos = new SBLists.ArrayList();
			FRefsOnlyTSPInfos = new SBLists.ArrayList();
			FSigAndRefsTSPInfos = new SBLists.ArrayList();
			FArchiveTSPInfos = new SBLists.ArrayList();
			FCertifiedSigningTime = DateTime.MinValue;
			FLastArchivalTime = DateTime.MinValue;
			FQualPropRefObjects = new SBLists.ArrayList();
		}

        /// <summary>
        /// Parameterless form, used for the nested verifiers in LoadReferencedProperties.
        /// </summary>
        public TElXAdESVerifier() : this(null)
        {
        }

        /// <summary>
        /// Drops references to properties loaded from the signature and frees what this verifier
        /// holds. Referenced-property objects and time-stamp infos are reached through their lists,
        /// so they are freed before the lists themselves. base.Destroy runs last.
        /// </summary>
        public override void Destroy()
		{
			FCertIDs = null;
			FCertIDV2s = null;
			FPolicyId = null;
			FProductionPlace = null;
			FProductionPlaceV2 = null;
			FSignerRole = null;
			FSignerRoleV2 = null;
			ClearQualifyingPropertiesReferenceObjects();
			object Tmp = FQualPropRefObjects;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FQualPropRefObjects = (SBLists.ArrayList)Tmp;

            FQualifyingPropertiesReferences = null;
            Tmp = FSigningCertificates;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FSigningCertificates = (SBCustomCertStorage.TElCustomCertStorage)Tmp;

            ClearTSPInfos();
            Tmp = FIndividualDataObjectsTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FIndividualDataObjectsTSPInfos = (SBLists.ArrayList)Tmp;

            Tmp = FAllDataObjectsTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FAllDataObjectsTSPInfos = (SBLists.ArrayList)Tmp;

            Tmp = FSignatureTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FSignatureTSPInfos = (SBLists.ArrayList)Tmp;

            Tmp = FRefsOnlyTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FRefsOnlyTSPInfos = (SBLists.ArrayList)Tmp;

            Tmp = FSigAndRefsTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FSigAndRefsTSPInfos = (SBLists.ArrayList)Tmp;

            Tmp = FArchiveTSPInfos;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FArchiveTSPInfos = (SBLists.ArrayList)Tmp;

            base.Destroy();
		}
		
		/// <summary>
		/// Counter-signing needs the qualifying properties element to exist, that is, a loaded
		/// signature.
		/// </summary>
		public override void AddCounterSignature(SBXMLSec.TElXMLProcessor Signer, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			base.AddCounterSignature(Signer, Formatter);
		}
		
		/// <summary>
		/// Each Add method below checks the same precondition and then passes its category code to
		/// AddUnsignedPropertiesTimestamp, returning that method's result. Code 1 is the signature
		/// time-stamp.
		/// </summary>
		public override int AddSignatureTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 1, Formatter);
			return Result;
		}
		
		public override int AddRefsOnlyTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			// Code 2 selects the refs-only category.
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 2, Formatter);
			return Result;
		}
		
		public int AddRefsOnlyTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			int Result = AddRefsOnlyTimestampV2(ATSPClient, null);
			return Result;
		}
		
		public int AddRefsOnlyTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

			// The version upgrade runs before the null check, so a version other than 3 or 4
			// raises the version error first. Code 64 selects the refs-only V2 list.
			UpgradeToXAdESv141();
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 64, Formatter);
			return Result;
		}
		
		public override int AddSigAndRefsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			// Code 3 selects the sig-and-refs category.
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 3, Formatter);
			return Result;
		}
		
		public int AddSigAndRefsTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			int Result = AddSigAndRefsTimestampV2(ATSPClient, null);
			return Result;
		}
		
		public int AddSigAndRefsTimestampV2(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

			// Upgrades to version 4 first; code 65 selects the sig-and-refs V2 list.
			UpgradeToXAdESv141();
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 65, Formatter);
			return Result;
		}
		
		public override int AddArchiveTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			// Code 7 selects the archive category.
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 7, Formatter);
			return Result;
		}
		
		public int AddArchiveTimestampV141(SBTSPClient.TElCustomTSPClient ATSPClient)
		{
			int Result = AddArchiveTimestampV141(ATSPClient, null);
			return Result;
		}
		
		public int AddArchiveTimestampV141(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int Result;

			// Upgrades to version 4 and then passes the same archive code 7 as
			// AddArchiveTimestamp.
			UpgradeToXAdESv141();
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
				throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			Result = AddUnsignedPropertiesTimestamp(ATSPClient, 7, Formatter);
			return Result;
		}
		
		/// <summary>
		/// Gathers the time-stamp infos of all six categories into one temporary list and adds
		/// validation data for them through the list-based overload. Returns incomplete, without
		/// adding anything, when certificates, CRLs and OCSP responses are all excluded. The last
		/// certificate validity is reset before that check.
		/// </summary>
		public override SBXMLAdESIntf.TSBXAdESValidity AddTimestampValidationData(bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLAdESIntf.TSBXAdESValidity Result;

			TspInfoHolder Data = new TspInfoHolder();
			Result = TSBXAdESValidity.xsvIncomplete;
			FLastCertificateValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated; FLastCertificateValidityReason = 0;
			if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
            {
				return Result;
			}
			// The temporary list holds the same info objects as the six lists, in category order;
			// the finally block frees the list.
			Data.TSPInfos = new SBLists.ArrayList();
			try
            {
				CopyTspInfos(ref Data, FIndividualDataObjectsTSPInfos);
				CopyTspInfos(ref Data, FAllDataObjectsTSPInfos);
				CopyTspInfos(ref Data, FSignatureTSPInfos);
				CopyTspInfos(ref Data, FRefsOnlyTSPInfos);
				CopyTspInfos(ref Data, FSigAndRefsTSPInfos);
				CopyTspInfos(ref Data, FArchiveTSPInfos);
				Result = AddTimestampValidationData(Data.TSPInfos, "", IncludeCerts, IncludeCRLs, IncludeOCSPResponses, AllowCertsDuplication, AllowCRLsDuplication, AllowOCSPResponsesDuplication, Formatter);
			}
			finally
            {
                object tmp = Data.TSPInfos;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Data.TSPInfos = (SBLists.ArrayList)tmp;
			}
			return Result;
		}

        /// <summary>
        /// Wraps the combined list so that CopyTspInfos can receive it by ref.
        /// </summary>
        internal struct TspInfoHolder
        {
            public SBLists.ArrayList TSPInfos;
        }

        /// <summary>
        /// Adds the certificates the base class finds, then those carried in every time-stamp info,
        /// then recurses into each nested verifier for referenced properties. Other objects in
        /// FQualPropRefObjects are skipped.
        /// </summary>
        public override void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Certs)
		{
			CertificateCollector data = new CertificateCollector();

			data.Certs = Certs;
			base.ExtractAllCertificates(data.Certs);

			CollectTimestampCertificates(ref data, FIndividualDataObjectsTSPInfos);
			CollectTimestampCertificates(ref data, FAllDataObjectsTSPInfos);
			CollectTimestampCertificates(ref data, FSignatureTSPInfos);
			CollectTimestampCertificates(ref data, FRefsOnlyTSPInfos);
			CollectTimestampCertificates(ref data, FSigAndRefsTSPInfos);
			CollectTimestampCertificates(ref data, FArchiveTSPInfos);

			int i;
			int stopIndex = FQualPropRefObjects.Count - 1;
            i = 0;

            if (i <= stopIndex)
            {
				stopIndex++;
				do
				{
					object TSPInfo = FQualPropRefObjects[i];
					if (TSPInfo is TElXAdESVerifier)
                    {
                        (TSPInfo as TElXAdESVerifier).ExtractAllCertificates(data.Certs);
                    }
					i ++;
				}
				while (i != stopIndex);
			}

        }

		/// <summary>
		/// Same walk for CRLs: the base class first, then each nested verifier.
		/// </summary>
		public override void ExtractAllCRLs(SBCRLStorage.TElCustomCRLStorage CRLs)
		{
			base.ExtractAllCRLs(CRLs);

			int i;
			int stopIndex = FQualPropRefObjects.Count - 1;
            i = 0;

            if (i <= stopIndex)
            {
				stopIndex++;
				do
				{
					object TSPInfo = FQualPropRefObjects[i];
					if (TSPInfo is TElXAdESVerifier)
                    {
                        (TSPInfo as TElXAdESVerifier).ExtractAllCRLs(CRLs);
                    }
					i ++;
				}
				while (i != stopIndex);
			}
        }

		/// <summary>
		/// Same walk for OCSP responses collected into a list.
		/// </summary>
		public override void ExtractAllOCSPResponses(SBLists.ArrayList OCSPResponses)
		{
			base.ExtractAllOCSPResponses(OCSPResponses);

			int i;
			int stopIndex = FQualPropRefObjects.Count - 1;
            i = 0;

            if (i <= stopIndex)
            {
				stopIndex++;
				do
				{
					object TSPInfo = FQualPropRefObjects[i];
					if (TSPInfo is TElXAdESVerifier)
                    {
                        (TSPInfo as TElXAdESVerifier).ExtractAllOCSPResponses(OCSPResponses);
                    }
					i ++;
				}
				while (i != stopIndex);
			}
		}
		
		/// <summary>
		/// Same walk for OCSP responses collected into a response storage.
		/// </summary>
		public override void ExtractAllOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage OCSPResponses)
		{
			base.ExtractAllOCSPResponses(OCSPResponses);

			int i;
			int stopIndex = FQualPropRefObjects.Count - 1;
            i = 0;

            if (i <= stopIndex)
            {
				stopIndex++;
                do
                {
                    object TSPInfo = FQualPropRefObjects[i];
                    if (TSPInfo is TElXAdESVerifier)
                    {
                        (TSPInfo as TElXAdESVerifier).ExtractAllOCSPResponses(OCSPResponses);
                    }
                    i ++;
				}
				while (i != stopIndex);
			}
		}
		
		/// <summary>
		/// Allows only a move from version 3 to 4. Version 4 is left as it is, and any other
		/// version raises an error.
		/// </summary>
		public void UpgradeToXAdESv141()
		{
			if (FXAdESVersion == 4)
            {
				return;
			}
			if (FXAdESVersion != 3)
            {
				throw new SBXMLDefs.EElXMLAdESError(726273, "Invalid XAdES version");
            }
            FXAdESVersion = 4;
		}
		
		/// <summary>
		/// Validates the chain and the time-stamps, with time-stamp results counted, using the
		/// signing certificate found from the signature.
		/// </summary>
		public SBXMLAdESIntf.TSBXAdESValidity Validate(ref int Reasons)
		{
			SBXMLAdESIntf.TSBXAdESValidity Result = Validate(null, true, true, true, ref Reasons);
			return Result;
		}
		
		/// <summary>
		/// Same checks with a caller-chosen signing certificate, which must equal the XML
		/// verifier's signer certificate when that is set.
		/// </summary>
		public SBXMLAdESIntf.TSBXAdESValidity Validate(SBX509.TElX509Certificate SigningCertificate, ref int Reasons)
		{
			SBXMLAdESIntf.TSBXAdESValidity Result = Validate(SigningCertificate, true, true, true, ref Reasons);
			return Result;
		}

        /// <summary>
        /// Main validation: checks preconditions, the signing certificate, the time-stamps and then
        /// the certificate chain, and sets Reasons to flags for each failure. ValidateChain and
        /// ValidateTimestamps switch the last two stages on or off. With IncludeTimestampsValidity
        /// false, time-stamps are still checked, so the certified signing time and cache are
        /// filled, but their result and flags are discarded.
        /// </summary>
        public SBXMLAdESIntf.TSBXAdESValidity Validate(SBX509.TElX509Certificate SigningCertificate, bool ValidateChain, bool ValidateTimestamps, bool IncludeTimestampsValidity, ref int Reasons)
		{
			DateTime VM;
			SBX509.TElX509Certificate Cert; 
			SBXMLAdESIntf.TSBXAdESValidity ChainValidity, Result;
			int TRs = 0;

			// Certified times and the certified-object cache are reset before any early return, so
			// a failed call leaves them empty.
			if (ValidateTimestamps)
            {
				FCertifiedSigningTime = DateTime.MinValue;
				FLastArchivalTime = DateTime.MinValue;
				ClearCertifiedCache();
			}
			FLastCertificateValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated; FLastCertificateValidityReason = 0;

            // Reason 2: nothing is loaded, or Load was not given an XML verifier.
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null) || !(FVerifier is SBXMLSig.TElXMLVerifier))
            {
                Reasons = 2;
				return TSBXAdESValidity.xsvInvalid;
			}
			
			try
            {
				LoadPKICache();
				if (SigningCertificate == null)
                {
					// Falls back to the signer certificate found from the signature; reason 4 when
					// there is none.
					SigningCertificate = GetSignerCertificate();
					if (SigningCertificate == null)
                    {
						Reasons = 4;
						return TSBXAdESValidity.xsvInvalid;
					}
				}
				// Cert is the certificate the XML verifier itself used; when it is alive, the
				// chosen certificate must equal it or reason 64 is returned.
				Cert = ((SBXMLSig.TElXMLVerifier) FVerifier).SignerCertificate;
				if (SBUtils.__Global.IsAlive(Cert) && SigningCertificate.Equals(Cert) == false)
				{
					Reasons = 64;
					return TSBXAdESValidity.xsvInvalid;
				}
				
				// Reasons is overwritten here, so any value passed in is discarded.
				Result = TSBXAdESValidity.xsvValid; Reasons = 0;
				
				if (ValidateTimestamps)
                {
					if (IncludeTimestampsValidity)
                    {
						Result = InternalValidateTimestamps(ref Reasons);
					}
                    else
                    {
						// TRs receives the time-stamp flags and is then discarded.
						InternalValidateTimestamps(ref TRs);
                    }
                }
				if (ValidateChain)
                {
					// VM starts from the configured moment, which may be MinValue.
					VM = FValidationMoment;
					// Outside legacy mode, a certified signing time from a valid time-stamp
					// replaces the validation moment when no moment is set or when the moment is
					// later. Example: a moment of T9 with a certified time of T4 gives T4, while a
					// moment of T2 with a certified time of T4 keeps T2.
					if (SBCertValidator.__Global.G_UseLegacyAdESValidation == false && !SBDateUtils.__Global.DateTimeEquals(FCertifiedSigningTime, DateTime.MinValue))
                    {
						if (SBDateUtils.__Global.DateTimeEquals(VM, DateTime.MinValue) || (SBDateUtils.__Global.DateTimeEquals(VM, DateTime.MinValue) == false && SBDateUtils.__Global.DateTimeAfter(VM, FCertifiedSigningTime)))
                        {
							VM = FCertifiedSigningTime;
						}
					}
					ChainValidity = ValidateCertificate(SigningCertificate, VM);
					// An incomplete chain adds flag 16 and downgrades only a valid result; an
					// invalid chain adds 32 and makes the result invalid.
					if (ChainValidity == TSBXAdESValidity.xsvIncomplete)
                    {
						Reasons |= 16;
						if (Result == TSBXAdESValidity.xsvValid)
                        {
							Result = TSBXAdESValidity.xsvIncomplete;
						}
					}
                    else if (ChainValidity == TSBXAdESValidity.xsvInvalid)
                    {
						Reasons |= 32;
						Result = TSBXAdESValidity.xsvInvalid;
					}
				}
			}
			catch (Exception E)
            {
				// Unless the handler rethrows, any exception makes the result invalid and sets
				// Reasons to 1, replacing any flags gathered so far.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
					throw;
				}
				Reasons = 1;
				Result = TSBXAdESValidity.xsvInvalid;
			}
			return Result;
		}
		
		public bool IsEnabled
        {
            get
            {
                return GetIsEnabled();
            }
        }
		
		/// <summary>
		/// Bit mask of the optional signed properties present, built in Load.
		/// </summary>
		public int Included
        {
            get
            {
                return FIncluded;
            }
        }
		
		/// <summary>
		/// Default indexer, exposed under the name CertIDs; out-of-range indexes throw.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public SBXMLAdES.TElXMLCertID this[int Index]
        {
            get
            {
                return GetCertID(Index);
            }
        }
		
		public int CertIDCount
        {
            get
            {
                return GetCertIDCount();
            }
        }
		
		/// <summary>
		/// Indexed accessor for V2 IDs, with the same bounds check.
		/// </summary>
		public SBXMLAdES.TElXMLCertIDV2 get_CertIDV2s(int Index)
		{
			return GetCertIDV2(Index);
		}
		
		public int CertIDV2Count
        {
            get
            {
                return GetCertIDV2Count();
            }
        }
		
		/// <summary>
		/// Null when the policy is implied.
		/// </summary>
		public SBXMLAdES.TElXMLSignaturePolicyId PolicyId
        {
            get
            {
                return FPolicyId;
            }
        }
		
		public SBXMLAdES.TElXMLSignatureProductionPlace ProductionPlace
        {
            get
            {
                return FProductionPlace;
            }
        }
		
		public SBXMLAdES.TElXMLSignatureProductionPlaceV2 ProductionPlaceV2
        {
            get
            {
                return FProductionPlaceV2;
            }
        }
		
		public SBXMLAdES.TElXMLSignerRole SignerRole
        {
            get
            {
                return FSignerRole;
            }
        }
		
		public SBXMLAdES.TElXMLSignerRoleV2 SignerRoleV2
        {
            get
            {
                return FSignerRoleV2;
            }
        }
		
		public SBCustomCertStorage.TElCustomCertStorage SigningCertificates
        {
            get
            {
                return FSigningCertificates;
            }
        }
		
		/// <summary>
		/// DateTime.MinValue when the signed time is missing or could not be read.
		/// </summary>
		public DateTime SigningTime
        {
            get
            {
                return FSigningTime;
            }
        }
		
		/// <summary>
		/// Set by Validate when time-stamps are validated; DateTime.MinValue until then, or when no
		/// valid time-stamp set it.
		/// </summary>
		public DateTime CertifiedSigningTime
        {
            get
            {
                return FCertifiedSigningTime;
            }
        }
		
		public DateTime LastArchivalTime
        {
            get
            {
                return FLastArchivalTime;
            }
        }
		
		/// <summary>
		/// The signature time-stamp that covers SignatureValue, or null when none matched.
		/// </summary>
		public SBTSPClient.TElClientTSPInfo Timestamp
        {
            get
            {
                return FTSPInfo;
            }
        }
		
		public int IndividualDataObjectsTimestampCount
        {
            get
            {
                return GetIndividualDataObjectsTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_IndividualDataObjectsTimestamps(int Index)
		{
			return GetIndividualDataObjectsTimestamp(Index);
		}
		
		public int AllDataObjectsTimestampCount
        {
            get
            {
                return GetAllDataObjectsTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_AllDataObjectsTimestamps(int Index)
		{
			return GetAllDataObjectsTimestamp(Index);
		}
		
		public int SignatureTimestampCount
        {
            get
            {
                return GetSignatureTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_SignatureTimestamps(int Index)
		{
			return GetSignatureTimestamp(Index);
		}
		
		public int RefsOnlyTimestampCount
        {
            get
            {
                return GetRefsOnlyTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_RefsOnlyTimestamps(int Index)
		{
			return GetRefsOnlyTimestamp(Index);
		}
		
		public int SigAndRefsTimestampCount
        {
            get
            {
                return GetSigAndRefsTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_SigAndRefsTimestamps(int Index)
		{
			return GetSigAndRefsTimestamp(Index);
		}
		
		public int ArchiveTimestampCount
        {
            get
            {
                return GetArchiveTimestampCount();
            }
        }
		
		public SBTSPClient.TElClientTSPInfo get_ArchiveTimestamps(int Index)
		{
			return GetArchiveTimestamp(Index);
		}
		
		public SBXMLAdES.TElXMLTimeStampValidationDataList TimeStampValidationDataList
        {
            get
            {
                return GetTimeStampValidationDataList();
            }
        }
		
		public SBXMLAdES.TElXMLAnyValidationDataList AnyValidationDataList
        {
            get
            {
                return GetAnyValidationDataList();
            }
        }
		
		public SBXMLAdES.TElXMLQualifyingProperties QualifyingProperties
        {
            get
            {
                return FQualifyingProperties;
            }
        }
		
		public SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences
        {
            get
            {
                return FQualifyingPropertiesReferences;
            }
        }
		
		/// <summary>
		/// Form number derived in Load, after the extended-form and policy adjustments.
		/// </summary>
		public short XAdESForm
		{
            get
            {
                return FXAdESForm;
            }
        }
		
		/// <summary>
		/// May read 4 for a version 3 document that carries V1.4.1 content, or after
		/// UpgradeToXAdESv141.
		/// </summary>
		public short XAdESVersion
        {
            get
            {
                return FXAdESVersion;
            }
        }
		
		public SBCustomCertStorage.TElCustomCertStorage CertStorage {
			get {
				return FCertStorage;
			}
			set {
				SetCertStorage(value);
			}
		}

		/// <summary>
		/// These accessors combine and remove delegates on backing fields. The certificate, CRL and
		/// OCSP handlers are copied into nested verifiers when LoadReferencedProperties builds
		/// them, so handlers added afterwards do not reach those verifiers.
		/// </summary>
		public event SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent OnRetrieveCertificate
		{
			add
			{
				FOnRetrieveCertificate = (TSBXAdESRetrieveCertificateEvent) Delegate.Combine(FOnRetrieveCertificate, value);
			}
			remove
			{
				FOnRetrieveCertificate = (TSBXAdESRetrieveCertificateEvent) Delegate.Remove(FOnRetrieveCertificate, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event OnRetrieveCertificateV2
		{
			add
			{
				FOnRetrieveCertificateV2 = (TSBXAdESRetrieveCertificateV2Event) Delegate.Combine(FOnRetrieveCertificateV2, value);
			}
            remove
            {
                FOnRetrieveCertificateV2 = (TSBXAdESRetrieveCertificateV2Event)Delegate.Remove(FOnRetrieveCertificateV2, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent OnRetrieveCRL
		{
			add
			{
				FOnRetrieveCRL = (TSBXAdESRetrieveCRLEvent) Delegate.Combine(FOnRetrieveCRL, value);
			}
			remove
			{
				FOnRetrieveCRL = (TSBXAdESRetrieveCRLEvent) Delegate.Remove(FOnRetrieveCRL, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent OnRetrieveOCSPResponse
		{
			add
			{
				FOnRetrieveOCSPResponse = (TSBXAdESRetrieveOCSPResponseEvent) Delegate.Combine(FOnRetrieveOCSPResponse, value);
			}
            remove
            {
                FOnRetrieveOCSPResponse = (TSBXAdESRetrieveOCSPResponseEvent)Delegate.Remove(FOnRetrieveOCSPResponse, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent OnRetrieveQualifyingProperties
		{
			add
			{
				FOnRetrieveQualifyingProperties = (TSBXAdESRetrieveQualifyingPropertiesEvent) Delegate.Combine(FOnRetrieveQualifyingProperties, value);
			}
            remove
            {
                FOnRetrieveQualifyingProperties = (TSBXAdESRetrieveQualifyingPropertiesEvent)Delegate.Remove(FOnRetrieveQualifyingProperties, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent OnTimestampValidationStart
		{
			add
			{
				FOnTimestampValidationStart = (TSBXAdESTimestampValidationStartEvent) Delegate.Combine(FOnTimestampValidationStart, value);
			}
            remove
            {
                FOnTimestampValidationStart = (TSBXAdESTimestampValidationStartEvent)Delegate.Remove(FOnTimestampValidationStart, value);
			}
		}

        public event SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent OnTimestampValidationResult
		{
			add
			{
				FOnTimestampValidationResult = (TSBXAdESTimestampValidationResultEvent) Delegate.Combine(FOnTimestampValidationResult, value);
			}
            remove
            {
                FOnTimestampValidationResult = (TSBXAdESTimestampValidationResultEvent)Delegate.Remove(FOnTimestampValidationResult, value);
			}
		}

        /// <summary>
        /// Resolves each qualifying properties reference through the retrieval event and builds a
        /// nested verifier for it. Earlier reference objects are freed first, even when there is no
        /// handler. Nothing more happens without both a reference list and a handler. For each
        /// reference, the handler returns a document, the node to parse and whether this verifier
        /// should own the document.
        /// </summary>
        internal void LoadReferencedProperties()
        {
            ClearQualifyingPropertiesReferenceObjects();
            if (FQualifyingPropertiesReferences == null || FOnRetrieveQualifyingProperties == null)
            {
                return;
            }

            int stopIndex = FQualifyingPropertiesReferences.Count - 1;
            var P = 0;
            if (P <= stopIndex)
            {
                stopIndex++;
                do
                {
                    SBXMLCore.TElXMLDOMDocument XMLDoc = null;
                    SBXMLCore.TElXMLDOMElement ObjectNode = null;
                    // Own starts false, so a handler that leaves it unchanged keeps the document
                    // itself.
                    bool Own = false;

                    FOnRetrieveQualifyingProperties
                        .Invoke(this, FQualifyingPropertiesReferences[P].URI, ref XMLDoc, ref ObjectNode,
                            ref Own);

                    // A null document skips the reference. An owned document is kept in
                    // FQualPropRefObjects so it is freed with the other reference objects.
                    if (XMLDoc != null)
                    {
                        if (Own)
                        {
                            FQualPropRefObjects.Add(XMLDoc);
                        }

                        if (ObjectNode != null)
                        {
                            // Parsed with this signature's XAdES version. A node that fails to
                            // parse is freed, and the reference is skipped without an error.
                            var OQProperties = new SBXMLAdES.TElXMLQualifyingProperties(FXAdESVersion);
                            bool Loaded = true;
                            try
                            {
                                OQProperties
                                    .LoadFromXML(ObjectNode);
                                // Added before the nested verifier is built, so it is freed with
                                // the other reference objects even if that verifier fails to load.
                                FQualPropRefObjects.Add(OQProperties);
                            }
                            catch (Exception)
                            {
                                object tmp = OQProperties;
                                SBUtils.__Global.FreeAndNil(ref tmp);
                                OQProperties = (SBXMLAdES.TElXMLQualifyingProperties)tmp;
                                Loaded = false;
                            }

                            if (Loaded)
                            {
                                // The nested verifier gets the certificate, CRL and OCSP handlers
                                // plus this signature's SignedInfo, SignatureValue and references,
                                // but no key info and no reference list, so it loads no references
                                // of its own. If its load throws, it is freed and the loop moves
                                // on.
                                var Verifier =
                                    new TElXAdESVerifier();
                                try
                                {
                                    Verifier
                                        .FOnRetrieveCertificate = FOnRetrieveCertificate;
                                    Verifier
                                        .FOnRetrieveCertificateV2 = FOnRetrieveCertificateV2;
                                    Verifier
                                        .FOnRetrieveCRL = FOnRetrieveCRL;
                                    Verifier
                                        .FOnRetrieveOCSPResponse = FOnRetrieveOCSPResponse;
                                    Verifier
                                        .Load(OQProperties, null, FSignedInfoElement, FSignatureValueElement, null, FReferences, null);
                                    FQualPropRefObjects.Add(Verifier);
                                }
                                catch (Exception)
                                {
                                    object tmp = Verifier;
                                    SBUtils.__Global.FreeAndNil(ref tmp);
                                    Verifier = (SBXMLAdESIntf.TElXAdESVerifier)tmp;
                                }
                            }
                        }
                    }

                    P++;
                } while (P != stopIndex);
            }
        }

        /// <summary>
        /// Appends an extracted object, the node it came from and the certified time at the same
        /// index of three parallel collections. The time array is resized to the object count, so
        /// the three must stay in step. Callers stop freeing RevObj once it has been cached.
        /// </summary>
        internal static void CacheCertifiedObject(ref ValidationContext Context, object RevObj, SBXMLCore.TElXMLDOMNode Node, DateTime CertifiedTime)
        {
            int Index = Context.Verifier.FCachedCertifiedRevs.Add(RevObj);
            Context.Verifier.FCachedCertifiedNodes.Add(Node);
            SBUtils.__Global.SetLength(ref Context.Verifier.FCachedCertifiedTimes, Context.Verifier.FCachedCertifiedRevs.Count);
            Context.Verifier.FCachedCertifiedTimes[Index] = CertifiedTime;
        }

        /// <summary>
        /// Records when each node covered by a valid time-stamp was certified. A node already in
        /// the cache keeps its earliest time. A new node is matched against the known signature
        /// parts, and its certificates, CRLs or OCSP responses are extracted and cached with
        /// CertifiedTime. Nodes that match no known part are ignored.
        /// </summary>
        internal static void CacheTimestampedNodes(ref ValidationContext Context, DateTime CertifiedTime, SBLists.ArrayList TimestampedNodes)
        {
            SBXMLAdES.TElXMLUnsignedSignatureProperties USP = Context.Verifier.FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            SBXMLAdES.TElXMLTimeStampValidationDataList TSVDList;
            SBXMLAdES.TElXMLAnyValidationDataList AVDList;
            SBCustomCertStorage.TElMemoryCertStorage Certs;
            SBCRLStorage.TElCustomCRLStorage CRLs;
            SBOCSPStorage.TElOCSPResponseStorage OCSPs;
            SBXMLCore.TElXMLDOMNode Node;
            object Tmp;
            int I, J;
            int stopIndex, stopIndex1;
            bool Found;

            stopIndex = TimestampedNodes.Count - 1;
            I = 0;
            if (I <= stopIndex)
            {
                stopIndex++;
                do
                {
                    Node = TimestampedNodes[I] as SBXMLCore.TElXMLDOMNode;
                    Found = false;
                    stopIndex1 = Context.Verifier.FCachedCertifiedNodes.Count - 1;
                    J = 0;
                    if (J <= stopIndex1)
                    {
                        stopIndex1++;
                        do
                        {
                            // The loop does not stop at the first match, because one node can have
                            // several cache entries, such as CRLs and OCSP responses from one
                            // revocation element, and each entry's time is lowered. Example: a
                            // cached T5 with a new T3 becomes T3, while a new T7 keeps T5.
                            if ((object)(Context.Verifier.FCachedCertifiedNodes[J] as SBXMLCore.TElXMLDOMNode) == (object)Node)
                            {
                                if (SBDateUtils.__Global.DateTimeAfter(Context.Verifier.FCachedCertifiedTimes[J], CertifiedTime))
                                {
                                    Context.Verifier.FCachedCertifiedTimes[J] = CertifiedTime;
                                }
                                Found = true;
                            }
                            J++;
                        } while (J != stopIndex1);
                    }

                    if (!Found)
                    {
                        // A covered SignatureValue caches the certificates that
                        // ExtractCertFromSigningCertificate supplies.
                        if ((object)Node == (object)Context.Verifier.FSignatureValueElement)
                        {
                            Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                            // Each extraction below frees its new storage and rethrows on failure.
                            // After a successful CacheCertifiedObject, the storage belongs to the
                            // cache and is not freed here.
                            try
                            {
                                Context.Verifier.ExtractCertFromSigningCertificate(Certs);
                                CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                            }
                            catch (Exception)
                            {
                                Tmp = Certs;
                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                throw;
                            }
                        }
                        if (Context.Verifier.FKeyInfo != null && (object)Context.Verifier.FKeyInfo.XMLElement == (object)Node)
                        {
                            Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                            try
                            {
                                Context.Verifier.FKeyInfo.ExtractAllCertificates(Certs);
                                CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                            }
                            catch (Exception)
                            {
                                Tmp = Certs;
                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                throw;
                            }
                        }

                        // Reference elements are considered only from form 5 on. Extended forms
                        // use the V2 certificate reference element instead of the V1 one.
                        if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(Context.Verifier.FXAdESForm, 5))
                        {
                            if (SBXMLAdES.__Global.IsExtendedXAdESForm(Context.Verifier.FXAdESForm))
                            {
                                if ((object)Node == (object)USP.CompleteCertificateRefsV2.XMLElement)
                                {
                                    Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                    try
                                    {
                                        Context.Verifier.ExtractCertsFromCertificateRefsV2(USP.CompleteCertificateRefsV2, Certs);
                                        CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = Certs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                        throw;
                                    }
                                }
                            }
                            else if ((object)Node == (object)USP.CompleteCertificateRefs.XMLElement)
                            {
                                Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                try
                                {
                                    Context.Verifier.ExtractCertsFromCertificateRefs(USP.CompleteCertificateRefs, Certs);
                                    CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = Certs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                    throw;
                                }
                            }
                            // A revocation reference element yields two cache entries for one
                            // node: CRLs first, then OCSP responses.
                            if ((object)Node == (object)USP.CompleteRevocationRefs.XMLElement)
                            {
                                CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                try
                                {
                                    Context.Verifier.ExtractCRLsFromRevocationRefs(USP.CompleteRevocationRefs, CRLs);
                                    CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = CRLs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                    throw;
                                }
                                OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                try
                                {
                                    Context.Verifier.ExtractOCSPsFromRevocationRefs(USP.CompleteRevocationRefs, OCSPs);
                                    CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = OCSPs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                    throw;
                                }
                            }
                            // Attribute certificate and attribute revocation references are
                            // skipped for version 1.
                            if (Context.Verifier.FXAdESVersion != 1)
                            {
                                if (SBXMLAdES.__Global.IsExtendedXAdESForm(Context.Verifier.FXAdESForm))
                                {
                                    if ((object)Node == (object)USP.AttributeCertificateRefsV2.XMLElement)
                                    {
                                        Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                        try
                                        {
                                            Context.Verifier.ExtractCertsFromCertificateRefsV2(USP.AttributeCertificateRefsV2, Certs);
                                            CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                        }
                                        catch (Exception)
                                        {
                                            Tmp = Certs;
                                            SBUtils.__Global.FreeAndNil(ref Tmp);
                                            Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                            throw;
                                        }
                                    }
                                }
                                else if ((object)Node == (object)USP.AttributeCertificateRefs.XMLElement)
                                {
                                    Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                    try
                                    {
                                        Context.Verifier.ExtractCertsFromCertificateRefs(USP.AttributeCertificateRefs, Certs);
                                        CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = Certs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                        throw;
                                    }
                                }
                                if ((object)Node == (object)USP.AttributeRevocationRefs.XMLElement)
                                {
                                    CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                    try
                                    {
                                        Context.Verifier.ExtractCRLsFromRevocationRefs(USP.AttributeRevocationRefs, CRLs);
                                        CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = CRLs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                        throw;
                                    }
                                    OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                    try
                                    {
                                        Context.Verifier.ExtractOCSPsFromRevocationRefs(USP.AttributeRevocationRefs, OCSPs);
                                        CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = OCSPs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                        throw;
                                    }
                                }
                            }
                        }

                        // Value elements are considered from form 7 on, and attribute authority
                        // values only from version 3.
                        if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(Context.Verifier.FXAdESForm, 7))
                        {
                            if ((object)Node == (object)USP.CertificateValues.XMLElement)
                            {
                                Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                try
                                {
                                    __Global.ExtractCertsFromCertificateValues(USP.CertificateValues, Certs, 1);
                                    CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = Certs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                    throw;
                                }
                            }
                            if ((object)Node == (object)USP.RevocationValues.XMLElement)
                            {
                                CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                try
                                {
                                    __Global.ExtractCRLsFromRevocationValues(USP.RevocationValues, CRLs, 1);
                                    CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = CRLs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                    throw;
                                }
                                OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                try
                                {
                                    __Global.ExtractOCSPsFromRevocationValues(USP.RevocationValues, OCSPs, 1);
                                    CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                }
                                catch (Exception)
                                {
                                    Tmp = OCSPs;
                                    SBUtils.__Global.FreeAndNil(ref Tmp);
                                    OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                    throw;
                                }
                            }
                            if (Context.Verifier.FXAdESVersion >= 3)
                            {
                                if ((object)Node == (object)USP.AttrAuthoritiesCertValues.XMLElement)
                                {
                                    Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                    try
                                    {
                                        __Global.ExtractCertsFromCertificateValues(USP.AttrAuthoritiesCertValues, Certs, 1);
                                        CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = Certs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                        throw;
                                    }
                                }
                                if ((object)Node == (object)USP.AttributeRevocationValues.XMLElement)
                                {
                                    CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                    try
                                    {
                                        __Global.ExtractCRLsFromRevocationValues(USP.AttributeRevocationValues, CRLs, 1);
                                        CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = CRLs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                        throw;
                                    }
                                    OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                    try
                                    {
                                        __Global.ExtractOCSPsFromRevocationValues(USP.AttributeRevocationValues, OCSPs, 1);
                                        CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                    }
                                    catch (Exception)
                                    {
                                        Tmp = OCSPs;
                                        SBUtils.__Global.FreeAndNil(ref Tmp);
                                        OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                        throw;
                                    }
                                }
                            }
                        }

                        // Version 4 adds time-stamp validation data and any validation data
                        // entries, each of which yields certificates, CRLs and OCSP responses.
                        // Time-stamp validation data is extracted with source 2, and everything
                        // else here with 1.
                        if (Context.Verifier.FXAdESVersion >= 4)
                        {
                            TSVDList = Context.Verifier.GetTimeStampValidationDataList();
                            if (TSVDList != null)
                            {
                                stopIndex1 = TSVDList.Count - 1;
                                J = 0;
                                if (J <= stopIndex1)
                                {
                                    stopIndex1++;
                                    do
                                    {
                                        if ((object)Node == (object)TSVDList[J].XMLElement)
                                        {
                                            Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                            try
                                            {
                                                __Global.ExtractCertsFromCertificateValues(TSVDList[J].CertificateValues, Certs, 2);
                                                CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = Certs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                                throw;
                                            }
                                            CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                            try
                                            {
                                                __Global.ExtractCRLsFromRevocationValues(TSVDList[J].RevocationValues, CRLs, 2);
                                                CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = CRLs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                                throw;
                                            }
                                            OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                            try
                                            {
                                                __Global.ExtractOCSPsFromRevocationValues(TSVDList[J].RevocationValues, OCSPs, 2);
                                                CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = OCSPs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                                throw;
                                            }
                                        }
                                        J++;
                                    } while (J != stopIndex1);
                                }
                            }
                            AVDList = Context.Verifier.GetAnyValidationDataList();
                            if (AVDList != null)
                            {
                                stopIndex1 = AVDList.Count - 1;
                                J = 0;
                                if (J <= stopIndex1)
                                {
                                    stopIndex1++;
                                    do
                                    {
                                        if ((object)Node == (object)AVDList[J].XMLElement)
                                        {
                                            Certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
                                            try
                                            {
                                                __Global.ExtractCertsFromCertificateValues(AVDList[J].CertificateValues, Certs, 1);
                                                CacheCertifiedObject(ref Context, Certs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = Certs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                Certs = (SBCustomCertStorage.TElMemoryCertStorage)Tmp;
                                                throw;
                                            }
                                            CRLs = new SBCRLStorage.TElMemoryCRLStorage(null);
                                            try
                                            {
                                                __Global.ExtractCRLsFromRevocationValues(AVDList[J].RevocationValues, CRLs, 1);
                                                CacheCertifiedObject(ref Context, CRLs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = CRLs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                CRLs = (SBCRLStorage.TElCustomCRLStorage)Tmp;
                                                throw;
                                            }
                                            OCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                                            try
                                            {
                                                __Global.ExtractOCSPsFromRevocationValues(AVDList[J].RevocationValues, OCSPs, 1);
                                                CacheCertifiedObject(ref Context, OCSPs, Node, CertifiedTime);
                                            }
                                            catch (Exception)
                                            {
                                                Tmp = OCSPs;
                                                SBUtils.__Global.FreeAndNil(ref Tmp);
                                                OCSPs = (SBOCSPStorage.TElOCSPResponseStorage)Tmp;
                                                throw;
                                            }
                                        }
                                        J++;
                                    } while (J != stopIndex1);
                                }
                            }
                        }
                    }
                    I++;
                } while (I != stopIndex);
            }
        }

        /// <summary>
        /// Returns the time-stamp's verification result, where 0 means success. A cached 0 is
        /// returned at once. Otherwise, when the signer certificate is not in the PKI cache, a
        /// lookup is built and passed to DoCertificateNeeded, and then the info is verified again
        /// against the cache.
        /// </summary>
        internal static int VerifyTimestampSigner(ref ValidationContext Context,
        SBTSPClient.TElClientTSPInfo TSPInfo)
        {
            int result = TSPInfo.LastValidationResult;
            if (result == 0)
            {
                return result;
            }

            SBX509.TElX509Certificate cert = null;

            if (TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)(Context.Verifier.FCachedCertificates)) == null) {
                // The lookup is freed in finally whether or not a certificate was supplied.
                SBCustomCertStorage.TElCertificateLookup lookup = TSPInfo.CreateSignerCertificateLookup();

                if (lookup != null) {
                    try {
                        Context.Verifier.DoCertificateNeeded(lookup, ref cert);
                    }
                    finally {
                        object tmp = (Object)lookup;
                        SBUtils.__Global.FreeAndNil(ref tmp);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)(tmp);
                    }
                }
            }

            result = TSPInfo.Verify((SBCustomCertStorage.TElCustomCertStorage)(Context.Verifier.FCachedCertificates));
            return result;
        }

        /// <summary>
        /// Validates one time-stamp: its signer, the check over its covered nodes, and then the
        /// signer's certificate chain at Context.ValidationMoment. A failure ORs InvalidReason into
        /// Context.Reasons and makes Validity invalid. An incomplete chain ORs IncompleteReason and
        /// downgrades only a valid Validity. On success it widens FirstTime and LastTime, may pull
        /// the moment back for archive time-stamps, and caches what the covered nodes certify.
        /// </summary>
        internal static void ValidateTimestampEntry(ref ValidationContext Context, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref SBXMLAdESIntf.TSBXAdESValidity Validity, ref DateTime FirstTime, ref DateTime LastTime, int InvalidReason, int IncompleteReason)
        {
            bool DataObjectsReady;
            bool VerifyCertificateChain;
            SBXMLAdESIntf.TSBXAdESValidity ChainValidity;
            int Result;

            DataObjectsReady = true;
            VerifyCertificateChain = true;
            if (Context.Verifier.FOnTimestampValidationStart != null)
            {
                Context.Verifier.FOnTimestampValidationStart(Context.Verifier, TSPInfo, TimestampType, ref DataObjectsReady, ref VerifyCertificateChain);
            }
            // The handler marked the data as not ready: the result event reports failure, but
            // Validity and Reasons stay unchanged.
            if (!DataObjectsReady)
            {
                if (Context.Verifier.FOnTimestampValidationResult != null)
                {
                    Context.Verifier.FOnTimestampValidationResult(Context.Verifier, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
                }
                return;
            }
            // A null entry counts as invalid.
            if (TSPInfo == null)
            {
                Context.Reasons |= InvalidReason;
                Validity = TSBXAdESValidity.xsvInvalid;
                if (Context.Verifier.FOnTimestampValidationResult != null)
                {
                    Context.Verifier.FOnTimestampValidationResult(Context.Verifier, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
                }
                return;
            }
            // When a validation moment is set and the time-stamp is later than it, the entry is
            // skipped with no event and no change to Validity.
            if (!((SBDateUtils.__Global.IsEmptyDateTime(Context.Verifier.FValidationMoment)) || (!SBDateUtils.__Global.DateTimeAfter(TSPInfo.Time, Context.Verifier.FValidationMoment))))
            {
                return;
            }

            // Collects the nodes CheckTimestamp resolves so they can be cached once the time-stamp
            // proves valid; freed in finally.
            SBLists.ArrayList LocalMarkedNodes = new SBLists.ArrayList();
            try
            {
                // A failed signer or coverage check makes the entry invalid before any chain work.
                Result = VerifyTimestampSigner(ref Context, TSPInfo);
                if (Result != 0 || !Context.Verifier.CheckTimestamp(TSPInfo, LocalMarkedNodes))
                {
                    Context.Reasons |= InvalidReason;
                    Validity = TSBXAdESValidity.xsvInvalid;
                    if (Context.Verifier.FOnTimestampValidationResult != null)
                    {
                        Context.Verifier.FOnTimestampValidationResult(Context.Verifier, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
                    }
                    return;
                }
                // When the start handler turned chain validation off, the last validity is reset
                // and the chain counts as valid.
                if (VerifyCertificateChain)
                {
                    ChainValidity = Context.Verifier.ValidateCertificate(TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)(Context.Verifier.FCachedCertificates)), Context.ValidationMoment);
                }
                else
                {
                    Context.Verifier.FLastCertificateValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                    Context.Verifier.FLastCertificateValidityReason = 0;
                    ChainValidity = TSBXAdESValidity.xsvValid;
                }
                // The result event reports FLastCertificateValidity and its reason as left by the
                // chain step.
                if (Context.Verifier.FOnTimestampValidationResult != null)
                {
                    Context.Verifier.FOnTimestampValidationResult(Context.Verifier, TSPInfo, TimestampType, true, Context.Verifier.FLastCertificateValidity, Context.Verifier.FLastCertificateValidityReason);
                }
                // An incomplete or invalid chain returns before the times and cache are updated,
                // so only fully valid time-stamps certify anything.
                if (ChainValidity == TSBXAdESValidity.xsvIncomplete)
                {
                    Context.Reasons |= IncompleteReason;
                    if (Validity == TSBXAdESValidity.xsvValid)
                    {
                        Validity = TSBXAdESValidity.xsvIncomplete;
                    }
                    return;
                }
                if (ChainValidity == TSBXAdESValidity.xsvInvalid)
                {
                    Context.Reasons |= InvalidReason;
                    Validity = TSBXAdESValidity.xsvInvalid;
                    return;
                }
                // FirstTime keeps the earliest and LastTime the latest valid time, with MinValue
                // meaning unset. Example: times T4 and then T2 leave FirstTime at T2 and LastTime
                // at T4.
                if ((SBDateUtils.__Global.DateTimeEquals(FirstTime, DateTime.MinValue)) || (SBDateUtils.__Global.DateTimeCompare(FirstTime, TSPInfo.Time) > 0))
                {
                    FirstTime = TSPInfo.Time;
                }
                if ((SBDateUtils.__Global.DateTimeEquals(LastTime, DateTime.MinValue)) || (SBDateUtils.__Global.DateTimeCompare(LastTime, TSPInfo.Time) < 0))
                {
                    LastTime = TSPInfo.Time;
                }
                // Only archive time-stamps, type 6, can move the validation moment, and only to an
                // earlier time.
                if (TimestampType == 6)
                {
                    if ((!SBDateUtils.__Global.IsEmptyDateTime(TSPInfo.Time)) && (SBDateUtils.__Global.DateTimeAfter(Context.ValidationMoment, TSPInfo.Time)))
                    {
                        Context.ValidationMoment = TSPInfo.Time;
                    }
                }

                CacheTimestampedNodes(ref Context, TSPInfo.Time, LocalMarkedNodes);
            }
            finally
            {
                object tmp = (Object)(LocalMarkedNodes);
                SBUtils.__Global.FreeAndNil(ref tmp);
                LocalMarkedNodes = (SBLists.ArrayList)(tmp);
            }

        }

        /// <summary>
        /// Validates the entries from first to last. A null entry passes the cast and is then
        /// counted as invalid by ValidateTimestampEntry.
        /// </summary>
        internal static void ValidateTimestampList(ref ValidationContext Context, SBLists.ArrayList TSPInfos, int TimestampType, ref SBXMLAdESIntf.TSBXAdESValidity Validity, ref DateTime FirstTime, ref DateTime LastTime, int InvalidReason, int IncompleteReason)
        {
            SBTSPClient.TElClientTSPInfo TSPInfo;
            int I;
            int stopIndex;

            stopIndex = TSPInfos.Count - 1;
            I = 0;
            if (I <= stopIndex)
            {
                stopIndex++;
                do
                {
                    TSPInfo = (SBTSPClient.TElClientTSPInfo)(TSPInfos[I]);
                    ValidateTimestampEntry(ref Context, TSPInfo, TimestampType, ref Validity, ref FirstTime,
                        ref LastTime, InvalidReason, IncompleteReason);
                    I++;
                } while (I != stopIndex);
            }
        }

        internal static void ValidateArchiveTimestamps(ref ValidationContext Context, SBLists.ArrayList TSPInfos, ref SBXMLAdESIntf.TSBXAdESValidity Validity, ref DateTime FirstTime, ref DateTime LastTime, int InvalidReason, int IncompleteReason)
        {
            SBTSPClient.TElClientTSPInfo TSPInfo;
            int I;
            int stopIndex;

            stopIndex = 0;
            I = TSPInfos.Count - 1;
            if (I >= stopIndex)
            {
                stopIndex--;
                do
                {
                    TSPInfo = (SBTSPClient.TElClientTSPInfo)(TSPInfos[I]);
                    ValidateTimestampEntry(ref Context, TSPInfo, 6, ref Validity, ref FirstTime, ref LastTime, InvalidReason, IncompleteReason);
                    I--;
                } while (I != stopIndex);
            }
        }

        /// <summary>
        /// Appends every entry of Source to the combined list, null entries included.
        /// </summary>
        internal static void CopyTspInfos(ref TspInfoHolder Data, SBLists.ArrayList Source)
        {
            int I;
            int stopIndex = Source.Count - 1;
            I = 0;
            if (I <= stopIndex)
            {
                stopIndex++;
                do
                {
                    Data.TSPInfos.Add(Source[I]);
                    I++;
                } while (I != stopIndex);
            }
        }

        /// <summary>
        /// Adds each certificate of each non-null time-stamp info unless the target storage already
        /// contains it, which IndexOf checks.
        /// </summary>
        internal static void CollectTimestampCertificates(ref CertificateCollector a, SBLists.ArrayList TSPInfos) {
            SBTSPClient.TElClientTSPInfo Info;
            int I;
            int J;

            int stopIndex = TSPInfos.Count - 1;
            I = 0;

            if (I <= stopIndex) {
                stopIndex++;
                do {
                    Info = (SBTSPClient.TElClientTSPInfo)TSPInfos[I];
                    if (Info != null) {
                        int J1 = Info.Certificates.Count - 1;
                        J = 0;

                        if (J <= J1) {
                            J1++;
                            do {
                                if (a.Certs.IndexOf(Info.Certificates[J]) < 0) {
                                    a.Certs.Add(Info.Certificates[J], true);
                                }
                                J++;
                            } while (J != J1);
                        }
                    }

                    I++;
                } while (I != stopIndex);
            }
        }

    }
}
