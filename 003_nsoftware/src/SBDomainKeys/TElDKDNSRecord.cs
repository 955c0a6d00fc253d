/*
 * Reads and writes the semicolon-separated tag=value text of a DomainKeys/DKIM DNS key record.
 * Load clears the record, splits the text on ';' and keeps only the segments that contain '='. It
 * then sets fields from lower-cased one-letter tag names and hands the p value to a public key
 * object, which is RSA unless changed. Save writes the same fields back in the fixed order v, k,
 * p, g, n, t, s. Clear, Assign and CreatePublicKey free FPublicKey before replacing it. Load and
 * Save return integer codes, with 0 meaning success.
 */
using System;
using SBBaseClasses;
using SBStrUtils;
using SBUtils;
using System.Text;
namespace SBDomainKeys
{
	/// <summary>
	/// Used For DNS DomainKeys record manipulation.
	/// </summary>
	public class TElDKDNSRecord : TSBControlBase
	{
		public TElDKDNSRecord() : base()
		{
			FPublicKey = null;
			Clear();
		}
		
		internal string FKeyGranularity;
		internal string FNotes;
        internal TElDKPublicKey FPublicKey = null;
		internal bool FTestMode;
		internal bool FExactMode;

		internal string FServiceType;
		internal string FVersion;
		internal string FAlgorithms;

		/// <summary>
		/// Clear frees the owned key before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
		
		/// <summary>
		/// Assigns one object to another.
		/// </summary>
		/// <param name="Source">Source object to copy.</param>
		public virtual void Assign(TElDKDNSRecord Source)
		{			
			FKeyGranularity = Source.FKeyGranularity;
			FNotes = Source.FNotes;
			FTestMode = Source.FTestMode;
			FExactMode = Source.FExactMode;
			FServiceType = Source.FServiceType;
			FVersion = Source.FVersion;
			FAlgorithms = Source.FAlgorithms;
			// The old key is freed first, and the new key comes from Source's Clone followed by
			// Assign, not from a reference to Source's key.
			object KeyObj = FPublicKey;
			SBUtils.__Global.FreeAndNil(ref KeyObj);
			FPublicKey = (TElDKPublicKey)KeyObj;
			if (Source.FPublicKey != null)
			{
				FPublicKey = Source.FPublicKey.Clone();
				FPublicKey.Assign(Source.FPublicKey);
			}
		}
		
		/// <summary>
		/// Clears the record.
		/// </summary>
		public void Clear()
		{
			// Defaults are service '*', version DKIM1, algorithms "sha256;sha1" and granularity
			// '*', because the later assignment overrides the empty one.
			FKeyGranularity = "";
			FNotes = "";
			object KeyObj = FPublicKey;
			SBUtils.__Global.FreeAndNil(ref KeyObj);
			FPublicKey = (TElDKPublicKey)KeyObj;
			FTestMode = false;
			FServiceType = new String('*', 1);
			FExactMode = false;
			FVersion = "DKIM1";
			FAlgorithms = "sha256;sha1";
			FKeyGranularity = new String('*', 1);
		}
		
		/// <summary>
		/// Creates a public key of specified type.
		/// </summary>
		public void CreatePublicKey(short KeyType)
		{
			object KeyObj = FPublicKey;
			SBUtils.__Global.FreeAndNil(ref KeyObj);
			FPublicKey = (TElDKPublicKey)KeyObj;
			// Only KeyType 0 creates a key, which is RSA; any other value leaves PublicKey null.
			if (KeyType == 0)
			{
				FPublicKey = new TElDKRSAPublicKey();
			}
		}
		
		/// <summary>
		/// Returns 0 on success, 1 for empty input, 2 for no tags or a v other than DKIM1, 3 for no
		/// p tag, 4 for a k other than rsa, and 5 when the key text fails to load.
		/// </summary>
		public int Load(string Data)
		{
			Clear();
			if ((Data == null || Data.Length == 0))
			{
                return 1;
            }
			SBStringList.TElStringList Lst = new SBStringList.TElStringList();
			try
			{
				// Example: "v=DKIM1; k=rsa;p=AB;" yields "v=DKIM1", "k=rsa" and "p=AB". A segment
				// without '=' is dropped.
				do 
				{
                    int p = Data.IndexOf(';');
                    string Str;
					if (p < 0)
					{
						Str = Data;
						Data = SBStrUtils.__Global.EmptyString;
					}
					else
					{
                        Str = Data.Substring(0, p - 0);
						Data = Data.Substring(p + 1);
					}
					Str = Str.Trim();
                    if (Str.IndexOf('=') >= 0)
					{
						Lst.Add(Str);
					}
				}
				while (!(Data == null || Data.Length == 0));
				if (Lst.Count == 0)
				{
                    return 2;
				}
				string PublicKeyStr = SBStrUtils.__Global.EmptyString;
				bool KeyFound = false;
				int LstMax = Lst.Count - 1;
				int i;
                string Name = null, Value = null;
                int EqPos;
                string Key = null;

				for (i = 0; i <= LstMax; i++)
				{
					Key = Lst[i];
					EqPos = Key.IndexOf('=');
					// Tag names are matched case-insensitively. A later duplicate of g, n or p
					// overwrites the earlier one; so does s.
					Name = Key.Substring(0, EqPos - 0).TrimEnd().ToLower();
					Value = Key.Substring(EqPos + 1).TrimStart();
					if (Name.Equals(new String('v', 1)))
					{
						// The v tag is compared case-insensitively, and a record with no v tag is
						// still accepted.
						if (!(String.Equals(Value, "DKIM1", StringComparison.InvariantCultureIgnoreCase)))
						{
                            return 2;
						}
					}
					else
                        if (Name.Equals(new String('s', 1)))
						{
							FServiceType = Value;
						}
						else
                        if (Name.Equals(new String('g', 1)))
						{
							FKeyGranularity = Value;
						}
						else
                            if (Name.Equals(new String('k', 1)))
							{
								if (String.Equals(Value, "rsa", StringComparison.InvariantCultureIgnoreCase))
								{
									FPublicKey = new TElDKRSAPublicKey();
								}
								else
								{
                                    return 4;
								}
							}
							else
                                if (Name.Equals(new String('n', 1)))
								{
									FNotes = Value;
								}
								else
                                    if (Name.Equals(new String('p', 1)))
									{
										// A p tag with an empty value still counts as found;
										// whether that loads is up to the key's Load.
										KeyFound = true;
										PublicKeyStr = Value;
									}
									else
                                        if (Name.Equals(new String('t', 1)))
										{
											// Flags are split on ':' and compared
											// case-sensitively. "y:s" sets both modes, while
											// unknown flags such as "Y" are ignored.
											do 
											{
                                                EqPos = Value.IndexOf(':');
												if (EqPos < 0)
												{
													Key = Value.Trim();
													Value = SBStrUtils.__Global.EmptyString;
												}
												else
												{
													Key = Value.Substring(0, EqPos - 0).Trim();
                                                    Value = Value.Substring(EqPos + 1).Trim();
												}
                                                if (Key.Equals(new String('y', 1)))
                                                {
                                                    FTestMode = true;
                                                }
                                                else if (Key.Equals(new String('s', 1)))
                                                {
                                                    FExactMode = true;
                                                }
											}
                                            while (!(Value == null || Value.Length == 0));
										}
				}
                SBUtils.__Global.ReleaseString(ref Name);
				SBUtils.__Global.ReleaseString(ref Value);
				SBUtils.__Global.ReleaseString(ref Key);
				if (!KeyFound)
				{
                    return 3;
				}
				// A record without a k tag defaults to an RSA key.
				if (FPublicKey == null)
				{
                    FPublicKey = new TElDKRSAPublicKey();
				}
				if (FPublicKey.Load(PublicKeyStr))
				{
					SBUtils.__Global.ReleaseString(ref PublicKeyStr);
                    return 0;
				}
				else
				{
					// On a failed key parse the key is freed, so PublicKey reads null, while the
					// other parsed fields keep their values.
					object KeyObj = FPublicKey;
					SBUtils.__Global.FreeAndNil(ref KeyObj);
					FPublicKey = (TElDKPublicKey)KeyObj;
					SBUtils.__Global.ReleaseString(ref PublicKeyStr);
                    return 5;
				}
			}
			finally
			{
				// The finally block frees the list on every exit, including the early returns.
				object LstObj = Lst;
				SBUtils.__Global.FreeAndNil(ref LstObj);
			}
		}
		
		/// <summary>
		/// Returns 0 on success, 3 with no key, 5 when the key text cannot be produced, and 4 for a
		/// key type other than 0. Data stays empty on any failure. Example: with version DKIM1, key
		/// text AB, granularity '*' and test mode on, the output is
		/// "v=DKIM1;k=rsa;p=AB;g=*;t=y;s=*".
		/// </summary>
		public int Save(out string Data)
		{
			Data = SBStrUtils.__Global.EmptyString;
            if (FPublicKey == null)
            {
                return 3;
            }
			string Str;
			if (!FPublicKey.Save(out Str))
			{
                return 5;
			}
            StringBuilder Buf = new StringBuilder();
			try
			{
				Buf.Append("v=");
				Buf.Append(FVersion);
				Buf.Append(';');
				if (FPublicKey.KeyType == 0)
				{
					Buf.Append("k=rsa;p=");
					Buf.Append(Str);
				}
				else
				{
                    return 4;
				}
				if (!SBStrUtils.__Global.StringIsEmpty(FKeyGranularity))
				{
					if (Buf.Length != 0)
					{
						Buf.Append(';');
					}
					Buf.Append("g=");
					Buf.Append(FKeyGranularity);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(FNotes))
				{
					if (Buf.Length != 0)
					{
						Buf.Append(';');
					}
					Buf.Append("n=");
					Buf.Append(FNotes);
				}
				if (FTestMode || FExactMode)
				{
					if (Buf.Length != 0)
					{
						Buf.Append(';');
					}
					Buf.Append("t=");
					// When both modes are set the flags are joined as "t=y:s".
					if (FTestMode)
					{
						Buf.Append('y');
					}
					if (FExactMode)
					{
						if (FTestMode)
						{
							Buf.Append(":s");
						}
						else
						{
							Buf.Append('s');
						}
					}
				}
				// An empty service type, or one other than '*' or "email" (case-insensitive), is
				// reset to '*' in the field itself, not only in the output.
				if (SBStrUtils.__Global.StringIsEmpty(FServiceType) || !(FServiceType.Equals(new String('*', 1))) && !(String.Equals(FServiceType, "email", StringComparison.InvariantCultureIgnoreCase)))
				{
					FServiceType = new String('*', 1);
				}
				if (Buf.Length != 0)
				{
					Buf.Append(';');
				}
				Buf.Append("s=");
				Buf.Append(FServiceType);
				Data = Buf.ToString();
                return 0;
			}
			finally
			{
				object BufObj = Buf;
				SBUtils.__Global.FreeAndNil(ref BufObj);
			}
		}

		public string KeyGranularity { get { return FKeyGranularity; }  set { FKeyGranularity = value; } }
		public string Notes { get { return FNotes; } set { FNotes = value; } }

        /// <summary>
        /// Read-only: a key is set through CreatePublicKey, Load or Assign.
        /// </summary>
        public TElDKPublicKey PublicKey { get { return FPublicKey; } }

		public bool TestMode { get { return FTestMode; } set { FTestMode = value; } }
		public bool ExactMode { get { return FExactMode; } set { FExactMode = value; } }
		public string ServiceType { get { return FServiceType; } set { FServiceType = value; } }
		public string Version { get { return FVersion; } set { FVersion = value; } }
		/// <summary>
		/// Neither Load nor Save reads or writes Algorithms.
		/// </summary>
		public string Algorithms { get { return FAlgorithms; } set { FAlgorithms = value; } }
		
	}
}
