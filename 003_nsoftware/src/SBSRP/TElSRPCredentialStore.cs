using System;
using System.IO;

namespace SBSRP
{
	
	/// <summary>
	/// The component serving as a container for one or more SRP credentials.
	/// </summary>
	public class TElSRPCredentialStore : SBBaseClasses.TSBComponentBase {
		
		public TElSRPCredentialStore() : base() {
			FList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Credentials are freed by Clear before the list itself is freed.
		/// </summary>
		public override void Destroy() {
			object TempObj;
			this.Clear();
			TempObj = FList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FList = (SBLists.ArrayList)TempObj;
			base.Destroy();
		}
		
		protected internal SBLists.ArrayList FList;
		
		protected internal TElSRPCredential GetCredential(int Index) {
			TElSRPCredential Result;
			TElSRPCredential q;

			q = FList[Index] as TElSRPCredential;
			Result = q;
			return Result;
		}
		
		protected internal int GetCount() {
			int Result;
			Result = FList.Count;
			return Result;
		}
		/// <summary>
		/// Adds a new SRP credential to the store, returning the index of the new credential.
		/// </summary>
		/// <returns>
		/// The newly created credential's index.
		/// </returns>
		public int Add() {
			int Result;
			TElSRPCredential q;

			q = new TElSRPCredential();
			Result = FList.Add(q);
			return Result;
		}
		/// <summary>
		/// Adds a new credential using the supplied username and password.
		/// </summary>
		/// <param name="Username"> the username.
		/// </param><param name="Password"> the password.
		/// </param><param name="PrimeLen"> the modulus length.
		/// </param>
		/// <returns>
		/// The index of the newly created credential, or -1 if no credential could
		/// be created.
		/// </returns>
		public int Add(string Username, string Password, TSBSRPCredentialPrimeLen PrimeLen) {
			int Result;
			TElSRPCredential LCredential;
			object TempObj;
			// The credential is only added to the list after Generate succeeds, so a failure never
			// leaves a half-built entry in the store.
			LCredential = new TElSRPCredential();
			try {
				LCredential.Generate(Username, Password, PrimeLen);
				Result = FList.Add(LCredential);
				return Result;
			}
			catch (Exception E) {
				// When the handler returns true the exception is rethrown; otherwise the
				// credential is freed and -1 is returned.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) {
					throw;
				}
				TempObj = LCredential;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				LCredential = (TElSRPCredential)TempObj;
				Result = -1;
			}
			return Result;
		}
		/// <summary>
		/// Removes the credential from the store given its index.
		/// </summary>
		/// <param name="Index"> the index.
		/// </param>
		public void  Remove(int Index) {
			TElSRPCredential Obj;
			object TempObj;

			try {
				Obj = FList[Index] as TElSRPCredential;
				TempObj = Obj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Obj = (TElSRPCredential)TempObj;
			}
			finally {
				// This runs in finally, so the slot leaves the list even if freeing throws, and
				// later indices shift down by one.
				FList.RemoveAt(Index);
			}
		}
		/// <summary>
		/// Removes the credentials stored in the component.
		/// </summary>
		public void  Clear() {
			TElSRPCredential Obj;
			int i;
			object TempObj;

			try {
				for (
				i = 0; i <= FList.Count - 1; i++) {
					Obj = FList[i] as TElSRPCredential;
					TempObj = Obj;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Obj = (TElSRPCredential)TempObj;
				}
			} finally {
				// The list is emptied even if freeing one credential throws.
				FList.Clear();
			}
		}
		/// <summary>
		/// Loads the list of credentials from the supplied stream.
		/// </summary>
		/// <param name="Stream">The stream with credentials.
		/// </param>
		public void  LoadFromStream(Stream Stream) {
			Byte[] Data = null;
			string StrData;
			string Line;
			TElSRPCredential Credential;
			// The size limit is 64 KB and is checked before Clear, so an oversized stream leaves
			// the current credentials intact. Because the size is at most 65536, the int cast
			// below cannot overflow.
			if (SBStreams.__Global.StreamSize(Stream) > 65536L) {
				throw new SBBaseClasses.ESecureBlackboxError("SRP database is too big");
			}
			this.Clear();
			SBUtils.__Global.SetLength(ref Data, (int)SBStreams.__Global.StreamSize(Stream));
			SBStreams.__Global.StreamRead(Stream, Data, 0, (Data != null ? ((System.Array)Data).Length : 0));
			StrData = SBStrUtils.__Global.UTF8ToStr(Data);
			SBUtils.__Global.ReleaseArray(ref Data);
			// Splitting on LF and then dropping a trailing CR accepts both LF and CRLF line
			// endings. For example, "a\r\n\r\nb" gives the lines "a", "" and "b".
			var TempList = SBStrUtils.__Global.StringSplit(StrData, '\n');
			
			if (TempList != null) {
				for (int TempInd = 0; TempInd < TempList.Length; TempInd++) {
					string TempStr = TempList[TempInd];
					if (SBStrUtils.__Global.StringEndsWith(TempStr, new String('\r', 1))) {
						Line = SBStrUtils.__Global.StringSubstring(TempStr, 0, (TempStr != null ? TempStr.Length : 0) - 1);
					} else {
						Line = TempStr;
					}
					// Empty lines, such as the one after the final CRLF written by SaveToStream,
					// are skipped.
					if ((Line != null ? Line.Length : 0) > 0) {
						Credential = new TElSRPCredential();
						try {
							Credential.Load(Line);
							FList.Add(Credential);
						} catch (Exception E) {
							// If the handler rethrows, the credentials loaded so far stay in the
							// store. Otherwise the bad line is skipped and loading continues.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) {
								throw;
							} else {
								object TempObj = Credential;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Credential = (TElSRPCredential)TempObj;
							}
						}
					}
				}
			}
			SBUtils.__Global.ReleaseString(ref StrData);
		}
		/// <summary>
		/// Saves the list of credentials to the supplied stream.
		/// </summary>
		/// <param name="Stream">The stream for credentials.
		/// </param>
		public void  SaveToStream(Stream Stream) {
			int i;
			string Line;
			Byte[] Data;
			for (
			i = 0; i <= FList.Count - 1; i++) {
				Line = (FList[i] as TElSRPCredential).Save();
				Data = SBStrUtils.__Global.StrToUTF8(Line);
				SBStreams.__Global.StreamWrite(Stream, Data, 0, (Data != null ? ((System.Array)Data).Length : 0));
				// Each line ends with CRLF, which LoadFromStream strips when reading back. An
				// empty store writes nothing.
				SBStreams.__Global.StreamWrite(Stream, SBConstants.__Global.CRLFByteArray);
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		/// <summary>
		/// The specified credential data given its index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Credentials")]
		public TElSRPCredential this[ int Index ] {
			get {
				return GetCredential(Index);
			}
		}
		/// <summary>
		/// The total amount of SRP credentials stored in the store.
		/// <para>
		/// Index can be specified in the interval [0.. Count-1], and the Credentials
		/// method can then be used to obtain a specific credential.
		/// </para>
		/// </summary>
		public int Count {
			get {
				int Result;
				Result = GetCount();
				return Result;
			}
		}
	}
	
}
