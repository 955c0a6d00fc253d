/*
 * Keeps an ordered list of TElJAdESTimestampToken objects together with a canonicalization
 * algorithm name, and maps them to the JSON keys tstTokens and canonAlg. The container owns its
 * tokens: Delete, Clear and Destroy free them, so a caller must not use a token after removing it.
 * LoadFromJSON clears the container first and then builds one new token for each array element.
 * Subclasses in this document reuse this behaviour unchanged.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBLists;
using SBJAdESCore;
using SBJWCrypto;
using SBJSON;

namespace SBJAdESCore
{
	public class TElJAdESTimestampContainer : TElJAdESBaseObject
	{
		/// <summary>
		/// Stores the references passed to Add and Insert, not copies, and frees those objects when
		/// they are removed.
		/// </summary>
		internal ArrayList FTokens;
		internal string FCanonAlg;

		internal int GetCount()
		{
			int result = FTokens.Count;
			return result;
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-1. For example, with two tokens, index 2 or -1 throws
		/// EElJAdESError.
		/// </summary>
		public TElJAdESTimestampToken GetToken(int Index)
		{
			TElJAdESTimestampToken result;
			if (((Index >= 0) && (Index < FTokens.Count)))
			{
				result = FTokens[Index] as TElJAdESTimestampToken;
			}
			else
			{
				throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
			}
			return result;
		}

		public TElJAdESTimestampContainer() :
			base()
		{
			FCanonAlg = SBStrUtils.__Global.EmptyString;
			FTokens = new ArrayList();
		}

		/// <summary>
		/// Clear runs first so that every token is freed before the list itself is freed.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object o1 = FTokens;
			SBUtils.__Global.FreeAndNil(ref o1);
			FTokens = (ArrayList)o1;
			SBUtils.__Global.ReleaseString(ref FCanonAlg);
			base.Destroy();
		}

		/// <summary>
		/// A null token is ignored and -1 is returned. Otherwise the method returns the ArrayList
		/// position of the new entry, for example 0 for the first token.
		/// </summary>
		public int Add(TElJAdESTimestampToken AToken)
		{
			int result;
			if (AToken != null)
			{
				result = FTokens.Add(AToken);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// A null token is silently ignored. There is no bounds check here, so ArrayList.Insert
		/// itself throws ArgumentOutOfRangeException when Index is below 0 or above Count; Index
		/// equal to Count appends.
		/// </summary>
		public void Insert(int Index, TElJAdESTimestampToken AToken)
		{
			if (AToken != null)
			{
				FTokens.Insert(Index, AToken);
			}
		}

		/// <summary>
		/// The token is freed before its slot is removed, so the list never holds a freed object.
		/// </summary>
		public void Delete(int Index)
		{
			if (((Index >= 0) && (Index < FTokens.Count)))
			{
				TElJAdESTimestampToken token = FTokens[Index] as TElJAdESTimestampToken;
				object o1 = token;
				SBUtils.__Global.FreeAndNil(ref o1);
				token = (TElJAdESTimestampToken)o1;
				FTokens.RemoveAt(Index);
			}
			else
			{
				throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
			}
		}

		public override void Clear()
		{
			TElJAdESTimestampToken item;
			int i;
			int stop;
			stop = FTokens.Count - 1;
			i = 0;
			// With no tokens, stop is -1 and the loop is skipped. Otherwise stop becomes Count,
			// and i visits 0 to Count-1.
			if (i <= stop)
			{
				stop++;
				do
				{
					item = FTokens[i] as TElJAdESTimestampToken;
					// Each slot is set to null before its token is freed, so the list never points
					// at a freed object while the loop runs.
					FTokens[i] = (object)null;
					object o1 = item;
					SBUtils.__Global.FreeAndNil(ref o1);
					item = (TElJAdESTimestampToken)o1;
					i++;
				} while (i != stop);
			}
			FTokens.Clear();
			// The canonicalization name is reset together with the tokens.
			FCanonAlg = SBStrUtils.__Global.EmptyString;
		}

		public override bool IsEmpty()
		{
			// Only tokens are counted; a container with only canonAlg set still reports itself as
			// empty.
			bool result = FTokens.Count == 0;
			return result;
		}

		public override void LoadFromJSON(TElJsonObject JSON, short Version)
		{
			// Clear runs before the null check, so a null argument leaves the container emptied
			// and then throws.
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			FCanonAlg = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "canonAlg", SBStrUtils.__Global.EmptyString);
			TElJsonArray localArr;
			localArr = JSON.GetArrayIfExists("tstTokens");
			if (localArr != null)
			{
				TElJAdESTimestampToken token;
				int i;
				int stop;
				stop = localArr.Length - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						token = new TElJAdESTimestampToken();
						try
						{
							token.LoadFromJSON(localArr.GetObject(i), Version);
							// A token is added only after it loads successfully. On failure it is
							// freed and the exception is rethrown, but tokens loaded earlier stay
							// in the list; a failure at element 2 leaves two tokens.
							FTokens.Add(token);
						}
						catch (Exception)
						{
							object o1 = token;
							SBUtils.__Global.FreeAndNil(ref o1);
							token = (TElJAdESTimestampToken)o1;
							throw;
						}
						i++;
					} while (i != stop);
				}
			}
		}

		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonArray localArr;
			int i;
			TElJsonObject result = new TElJsonObject();
			SBJWCrypto.__Global.SaveStringToJSON(result, "canonAlg", FCanonAlg);
			// tstTokens is omitted entirely when there are no tokens.
			if (FTokens.Count > 0)
			{
				localArr = new TElJsonArray();
				try
				{
					int stop;
					stop = FTokens.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							localArr.Append((FTokens[i] as TElJAdESTimestampToken).SaveToJSON(Version));
							i++;
						} while (i != stop);
					}
					result.SetValue("tstTokens", localArr);
				}
				catch (Exception)
				{
					// On failure the partly built array is freed before the exception is rethrown.
					object o1 = localArr;
					SBUtils.__Global.FreeAndNil(ref o1);
					localArr = (TElJsonArray)o1;
					throw;
				}
			}
			return result;
		}

		public string CanonicalizationAlgorithm
		{
			get
			{
				return FCanonAlg;
			}
			set
			{
				FCanonAlg = value;
			}
		}

		public int Count
		{
			get
			{
				TElJAdESTimestampContainer self = this;
				return self.GetCount();
			}
		}

		/// <summary>
		/// Exposes a read-only indexer under the name Tokens for other .NET languages; out-of-range
		/// indexes throw through GetToken.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Tokens")]
		public TElJAdESTimestampToken this[int Index]
		{
			get
			{
				TElJAdESTimestampContainer self = this;
				return self.GetToken(Index);
			}
		}
	}
}
