/*
 * Keeps one profile at a time in a shared settings table and stores profiles as XML under a data
 * directory. The own profile, "self", lives in me.cfg at the root; each partner's profile lives in
 * partner.cfg inside a folder named by applying x to the partner name. OpenProfile empties the
 * table and fills it through LoadProfile, and Ky writes it back through BuildProfile. T, KI and PV
 * open other profiles, so they reopen the previous partner afterwards when one was set. Errors
 * surface as EdiEngineException codes 601 to 607, and events reach the host only if it implements
 * IJI.
 */
namespace ibe160C {
	using System;
	
	using ibe160C;
	
	using System.Collections;
    
	internal sealed class IEC : um, YJ {
		
		/// <summary>
		/// Empty means unset: disk operations throw 602 and T returns 0. Any other value arrives
		/// through j, which checks the folder first.
		/// </summary>
		private String 			dataDir = "";
		/// <summary>
		/// "self" for the own profile and "" when none is open; the folder path getters return null
		/// in both cases.
		/// </summary>
		private String			partnerName = "";
		/// <summary>
		/// When true, SavePartner also creates six subfolders, but only for a partner folder it has
		/// just created.
		/// </summary>
		private bool			createFolders = true;
		/// <summary>
		/// Holds the open profile, keyed by element name. OpenProfile, ResetSelf and RemovePartner
		/// replace it with a new table, PE clears it in place, and Ka adds to it without clearing.
		/// </summary>
		private Hashtable		settings = new Hashtable();
		XmlDocumentReader 			 			parser = null;
		/// <summary>
		/// Stays null unless the host implements IJI; each event forward checks it first.
		/// </summary>
		IJI					owner = null;

		public IEC(Object host, Object config) : base(config) {
			if (host is IJI) {
				owner = (IJI)host;
			}
			
			parser = new XmlDocumentReader(this, config);
            this.PE();
		}		
		
		/// <summary>
		/// Maps a partner name to its folder name, which DecodeName reverses. After the codec runs,
		/// '*' becomes "%2a", a "%20" triple becomes a space, and a '.' in the last position
		/// becomes "%2E".
		/// </summary>
		public static string x(string name) {
			int i;
			DataCodec encoder = new DataCodec(null, new Object());
			encoder.m(Pb.Dy(name));
			encoder.C(3);
			encoder.KX(2);
			String encoded = Pb.Dj(encoder.T());
			TextBuilder result = new TextBuilder();
			for (i = 0; i < encoded.Length; i++) {
				char ch = encoded[i];
				// The "%20" rule needs a character after the triple, since i must be below
				// Length-3. "a%20b" (length 5, i = 1) gives "a b", while in "a%20" (i = 1, limit
				// 1) the "%20" is kept.
				if (ch == '*') {
					result.hg("%2a");
				} else if (i < encoded.Length-3 && ch == '%' && encoded[i+1] == '2' && encoded[i+2] == '0') {
					result.hg(' ');
					i = i + 2;
				} else if (i == encoded.Length-1 && ch == '.') { // Encode a trailing dot
					result.hg("%2E");
				}

				else {
					result.hg(ch);
				}
			}
			return result.H();
		}
		
		/// <summary>
		/// Returns null without a store. A stored store type is parsed with Int32.Parse, which
		/// throws on non-numeric text; without one, the type is inferred from the path and the
		/// password.
		/// </summary>
		private CertificateObject MakeCert(String storeType, String store, String password, String subject) {
			if (store == null) {
				return null;
			} else {
				int type = 0;
				
				if (storeType == null) {
					FilePath file = new FilePath(store);
					// If neither v() nor wf() holds for the path as given, the name is tried under
					// dataDir, and store takes that candidate's ww() only when v() holds for it.
					if (!file.v() && !file.wf()) {
						file = new FilePath(dataDir + FilePath.wu() + store);
						if (file.v()) {
							store = file.ww();
						}
					}

					// A password plus v() gives 2, and a password without it gives 3; no password
					// gives 8 or 9 in the same way. For example, a store found only under dataDir,
					// with a password, ends as type 2.
					if (password != null) {
						if (file.v()) {
							type = 2;
						} else {
							type = 3;
						}
					} else {
						if (file.v()) {
							type = 8;
						} else {
							type = 9;
						}
					}
				}
				else {
					type = Int32.Parse(storeType);
				}
				
				
				if (subject == null) {
					subject = "*";
				}
				
				return new CertificateObject(type, store, password, subject);
			}
		}

		/// <summary>
		/// Undoes x's substitutions before decoding: a space goes back to "%20" and "%2a" back to
		/// '*', again only when a character follows. So "a%2ab" becomes "a*b", while "a%2a" is left
		/// unchanged.
		/// </summary>
		private String DecodeName(string folder) {
			TextBuilder builder = new TextBuilder();

			for (int i = 0; i < folder.Length; i++) {
				char ch = folder[i];
				if (ch == ' ') {
					builder.hg("%20");
				} else if (i < folder.Length - 3 && ch == '%' && folder[i + 1] == '2' && folder[i + 2] == 'a') {
					builder.hg('*');
					i = i + 2;
				} else {
					builder.hg(ch);
				}
			}
			
			DataCodec decoder = new DataCodec(null, this);
			decoder.F(Pb.Dy(builder.H()));
			decoder.C(3);
			decoder.KX(1);
			String decoded = Pb.Dj(decoder.x());
			return decoded;
		}
		
		/// <summary>
		/// Characters above 127 become decimal references, and a valid surrogate pair becomes a
		/// single code point: U+1F600 gives "&amp;#128512;" and 'é' gives "&amp;#233;". Tab, LF and
		/// CR pass through, the five markup characters become entities, and other control
		/// characters are copied.
		/// </summary>
		private String XmlEncode(String text) {
			if (text == null) {
				return null;
			} else {
				TextBuilder builder = new TextBuilder(text.Length);
				for (int i = 0; i < text.Length; i++) {
                    char ch = text[i];
                    if (ch > 127) {
						// ++i consumes the low surrogate, so the loop does not encode it a second
						// time.
						builder.hg("&#" + (char.IsHighSurrogate(ch) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]) ? char.ConvertToUtf32(ch, text[++i]) : (int)ch) + ";");
					} else if (ch == '\t' || ch == '\n' || ch == '\r') {
						builder.hg(ch);
    				} else {
						switch (ch) {
							case '<':
								builder.hg("&lt;");
								break;
							case '>':
								builder.hg("&gt;");
								break;
							case '\'':
								builder.hg("&apos;");
								break;
							case '\"':
								builder.hg("&quot;");
								break;
							case '&':
								builder.hg("&amp;");
								break;
							default:
								builder.hg(ch);
								break;
						}
    				}
				}
				return builder.H();
			}
		}

		/// <summary>
		/// Recurses into each entry when wP() holds, before calling P() on this path. The first
		/// entry whose call returns false or throws (a swallowed exception counts as false) stops
		/// the walk, and P() is not reached; entries already removed stay removed.
		/// </summary>
		private bool DeleteTree(FilePath file) {
			if (file.wP()) {
				String[] entries = file.wE();
				for (int i = 0; i < entries.Length; i++) {
					bool deleted = false;
					
					try {
						deleted = this.DeleteTree(new FilePath(file.ww(), entries[i]));
					}
					catch (System.Exception) {
					}
					
					if (!deleted)
						return false;
				}
			}
			return file.P();
		}

		private bool IsTrue(String value) {
			if (value != null && Pb.fq(value, "true")) {
				return true;
			} else {
				return false;
			}
		}
		
		private String ToBoolString(bool value) {
			if (value) {
				return "true";
			} else {
				return "false";
			}
		}
									
		/// <summary>
		/// Loads XML from a file or a string into settings without clearing it first. With root
		/// null, the root element decides: MyInfo sets partnerName to "self", PartnerInfo takes the
		/// name from Organization, and anything else throws 607.
		/// </summary>
		private void LoadProfile(string source, string root, bool fromFile) {
			parser.Ok();
			parser.Qr(true);
			int count = 0;
			
			if (fromFile) {
				parser.o(source);
			} else {
				parser.m(source);
			}

			if (root == null) {
				parser.QD("/[1]");
				String rootName = parser.oS();
				if (rootName.Equals("MyInfo")) {
					root = "MyInfo";
					partnerName = "self";
				} else if (rootName.Equals("PartnerInfo")) {
					root = "PartnerInfo";
					
					// Use organization name as partner name
					parser.QD("/PartnerInfo/Organization");
					partnerName = parser.ox();
				} else {
					String message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new EdiEngineException(607, message);
				}
			}
			
			parser.QD("/" + root);
			EngineArrayList children = parser.oo();
			count = children.j();
			for (int index = 0; index < count; index++) {
				XmlElementNode child = (XmlElementNode)children.q(index);
				String key = child.j();
				String text = child.QX();
				// DataDir goes through j instead of into settings. A valid folder becomes the data
				// directory, and an unreadable one throws 601 midway, leaving the earlier children
				// already stored.
				if (key.Equals("DataDir")) {
					j(text);
				} else {
					wx.M(settings, key, text);
				}
			}
		}

		/// <summary>
		/// If v() does not hold for me.cfg, nothing loads and the caller's empty table stands. Any
		/// failure, including a 601 from DataDir, is rethrown as 604.
		/// </summary>
		private void LoadSelf() {
			try {
				FilePath file = new FilePath(dataDir + FilePath.o() + "me.cfg");
				if (file.v()) {
					this.LoadProfile(file.ww(), "MyInfo", true);
				}
			} catch (System.Exception ex) {
				String message = "Cannot load self profile: " + EdiEngineException.G(ex);
				throw new EdiEngineException(604, message);
			}
		}
		
		/// <summary>
		/// Settings with null or empty values are left out. Keys are
		/// written without escaping, so each key must already be a valid element name.
		/// </summary>
		private TextBuilder BuildProfile (string root, bool withDataDir) {
			TextBuilder builder = new TextBuilder();

			builder.hg("<" + XmlEncode(root) + ">\n");
			
			for (IEnumerator keys = wx.A(settings); keys.MoveNext();) {
				String key = (String)keys.Current;
				String value = (String)wx.M(settings, key);
				
				if (value != null && ! value.Equals("")) {
					builder.hg("<"+key+">"+XmlEncode(value)+"</"+key+">\n");
				}
			}
			
			// Only KI requests DataDir. It holds dataDir's ww() when wP() holds and is empty
			// otherwise; unlike setting values, it is not passed through XmlEncode.
			if (withDataDir) {
				String dir = "";
				try {
					FilePath folder = new FilePath(dataDir);
					if (folder.wP()) {
						dir = folder.ww();
					}
				}
				catch (System.Exception) {
				}
				builder.hg("<DataDir>" + dir + "</DataDir>\n");
			}
			
			builder.hg("</" + XmlEncode(root) + ">\n");
			return builder;
		}

		/// <summary>
		/// Writes a MyInfo document without DataDir. A write failure becomes 603, and an
		/// IOException on close is swallowed, so it cannot replace that result.
		/// </summary>
		private void SaveSelf () {
			TextBuilder xml = BuildProfile ("MyInfo", false);
			byte[] data = Pb.Dy(xml.H());
			String path = dataDir + FilePath.o() + "me.cfg";
			FileOutputStream stream = null;
			try {
				stream = new FileOutputStream(path, false);
				stream.Q(data, 0, data.Length);
			} catch (System.Exception ex) {
				String message = "Cannot save self profile: " + EdiEngineException.G(ex);
				throw new EdiEngineException(603, message);
			}
            finally
            {
                try
                {
                    if (stream != null)
                    {
                        stream.EV();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

		/// <summary>
		/// partnerName is set and the table emptied before loading, so a failed load leaves an
		/// empty profile under the requested name, not the previous one.
		/// </summary>
		private void OpenProfile (String name, bool notify) {
			if (dataDir == null || dataDir.Length == 0) {
				throw new EdiEngineException(602, "This operation requires data directory to be set.");
			}
			if (name == null || name.Equals("")) {
				throw new EdiEngineException(606, "Partner name not specified.");
			}
			settings = new Hashtable();
			partnerName = name;
			if (Pb.fq(name, "self")) {
				this.LoadSelf();
			} else {
				LoadPartner(name, notify);
			}
		}

		/// <summary>
		/// Persists the empty table at once, so me.cfg on disk is wiped along with the table.
		/// </summary>
		private void ResetSelf () {
			settings = new Hashtable();
			this.SaveSelf();
		}

		/// <summary>
		/// The path is passed in a one-element array and re-read afterwards, so a
		/// FirePartnerDirectory handler that stores a new path there changes where partner.cfg is
		/// read. Every exception, this method's own 606 included, is rewrapped as 606.
		/// </summary>
		private void LoadPartner(string name, bool notify) {
			try {
				string[] directory = new string[1];
				directory[0] = dataDir + FilePath.o() + x(name);
				
				if (notify && owner != null) {
					owner.FirePartnerDirectory(name, directory);
				}
				
				String path = directory[0];
				FilePath file = new FilePath(path + FilePath.o() + "partner.cfg");
				if (file.v()) {
					this.LoadProfile(file.ww(), "PartnerInfo", true);
				} else {
					string message = "No such partner. [" + name + "] Directory expected [" + x(name) + "]";
					throw new EdiEngineException(606, message);
				}
			} catch (System.Exception ex) {
				string message = "Cannot load partner profile. " + EdiEngineException.G(ex);
				throw new EdiEngineException(606, message);
			}
		}

		/// <summary>
		/// Organization is forced to the saved name, so saving A's open profile as "B" gives a copy
		/// with Organization "B". Where wx.M returns null, RequestMDNSigned and
		/// RequestMDNSynchronous default to "true" and the other six flags to "false".
		/// </summary>
		private void SavePartner(string name) {
			String folder = x(name);
			FilePath dir = new FilePath(dataDir + FilePath.o() + folder);
			wx.M(settings, "Organization", name);
			if (wx.M(settings, "RequestMDNSigned") == null) {
				wx.M(settings, "RequestMDNSigned", "true");
			} 
			
			if (wx.M(settings, "RequestMDNSynchronous") == null) {
				wx.M(settings, "RequestMDNSynchronous", "true");
			}
			
			if (wx.M(settings, "RequestMDN") == null) {
				wx.M(settings, "RequestMDN", "false");
			}
			
			if (wx.M(settings, "RequireSign") == null) {
				wx.M(settings, "RequireSign", "false");
			}
			
			if (wx.M(settings, "RequireEncrypt") == null) {
				wx.M(settings, "RequireEncrypt", "false");
			}
			
			if (wx.M(settings, "OptionSign") == null) {
				wx.M(settings, "OptionSign", "false");
			}
			
			if (wx.M(settings, "OptionEncrypt") == null) {
				wx.M(settings, "OptionEncrypt", "false");
			}
			
			if (wx.M(settings, "OptionCompress") == null) {
				wx.M(settings, "OptionCompress", "false");
			}
			
			// A wc() failure throws 605. Subfolders are attempted only in this branch, so an
			// existing partner folder never gains missing subfolders here.
			if (! dir.v()) {
                if (!dir.wc())
                {
                    System.String error = "Cannot save partner profile: cannot create the partner directory.";
                    throw new EdiEngineException(605, error);
                }
				
                // Create the folder structure of the new partner
				if (createFolders)
				{
					bool created = true;
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "Incoming");
                    if (!dir.v())
                        created = dir.wc();
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "Logs");
                    if (!dir.v())
                        created = dir.wc();
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "Outgoing");
                    if (!dir.v())
                        created = dir.wc();
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "Pending");
                    if (!dir.v())
                        created = dir.wc();
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "PendingInfo");
                    if (!dir.v())
                        created = dir.wc();
                    dir = new FilePath(dataDir + FilePath.o() + folder + FilePath.o() + "Sent");
                    if (!dir.v())
                        created = dir.wc();
                    if (!created)
                    {
                        System.String error = "Could not create partner directory structure.";
                        throw new EdiEngineException(605, error);
                    }
				}
			}
			
			TextBuilder xml = BuildProfile("PartnerInfo", false);
			byte[] data = Pb.Dy(xml.H());
			String path = dataDir+FilePath.o()+folder+FilePath.o()+"partner.cfg";
			FileOutputStream stream = null;
			try {
				stream = new FileOutputStream(path, false);
				stream.Q(data, 0, data.Length);
			} catch (System.Exception ex) {
				String message = "Cannot save partner profile: " + EdiEngineException.G(ex);
				throw new EdiEngineException(605, message);
			}
            finally
            {
                try
                {
                    if (stream != null)
                    {
                        stream.EV();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

		/// <summary>
		/// Deletes the whole partner folder only when v() holds for its partner.cfg; any exception
		/// becomes 606.
		/// </summary>
		private void RemovePartner(string name) {
			settings = new Hashtable();
			try {
				String path = dataDir+FilePath.o()+x(name)+FilePath.o()+"partner.cfg";
				FilePath file = new FilePath(path);
				if (file.v())
				{
					this.DeleteTree(new FilePath(dataDir + FilePath.o() + x(name)));
				}
			} catch (System.Exception) {
				throw new EdiEngineException(606, "Cannot load partner profile: no such partner.");
			}
		}
		
		///////////////////////
		// Public properties //
		///////////////////////
		public new String q() {
			return partnerName;
		}
		
		/// <summary>
		/// Counts subfolders whose decoded name equals the Organization of the profile inside them,
		/// opening each one into the shared table. Entries that throw are skipped.
		/// </summary>
		public new int T() {
			int count = 0;
			
			if (dataDir == null || dataDir.Length == 0) {
				return count;
			} else {
				string current = partnerName;
				try {
					FilePath dir = new FilePath(dataDir);
					if (dir.wP()) {
						string[] entries = dir.wE();
						for (int index = 0; index < entries.Length; index++) {
							try {
								FilePath entry = new FilePath(dir.ww(), entries[index]);
								if (entry.wP()) {
									this.OpenProfile(this.DecodeName(entries[index]), false);
									if (this.DecodeName(entries[index]).Equals(hF())) {
										count = count + 1;
									}
								}
							} catch (System.Exception) {
							}
						}
					}
					
					// With no previous partner, the table keeps the last scanned profile.
					if (current != null && !current.Equals("")) {
						this.OpenProfile(current, false);
					}
				} catch (System.Exception) {
				}
				return count;
			}
		}
		/// <summary>
		/// Null or empty is accepted unchecked and means unset. Any other path must satisfy wP(); a
		/// false result or any exception gives 601.
		/// </summary>
		public new void j(string value) {
			if (value == null || value.Equals("")) {
				dataDir = value;
			} else {
				try {
					FilePath dir = new FilePath(value);
					if (! dir.wP()) {
						throw new EdiEngineException(601, "Cannot access data directory.");
					} else {
						dataDir = value;
					}
				} catch (System.Exception) {
					throw new EdiEngineException(601, "Cannot access data directory.");
				}
			}
		}
		
		public new String i() {
			return dataDir;
		}
		
		public bool w() {
			return createFolders;
		}

		public void l(bool value) {
			createFolders = value;
		}

		/// <summary>
		/// This getter and the six after it return dataDir, then x of the partner, then a fixed
		/// subfolder, as ww(). They return null for "self", for no open partner, or when anything
		/// throws. "Deleted" is not one of the folders SavePartner creates.
		/// </summary>
		public string F() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Deleted");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string G() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Incoming");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string C() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Logs");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string S() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Outgoing");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string hr() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Pending");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string hP() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"PendingInfo");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string hx() {
			try {
				if (! (partnerName.Equals("") || partnerName.Equals("self"))) {
					FilePath folder = new FilePath(dataDir+FilePath.o()+x(partnerName)+FilePath.o()+"Sent");
					return folder.ww();
				}
			} catch (System.Exception) {
			}
			return null;
		}
		
		public string hq() {
			return (String)wx.M(settings, "Email");
		}
		
		public void Kx(string value) {
			wx.M(settings, "Email", value);
		}
		
		public string hT() {
			return (String)wx.M(settings, "AsyncMDNUrl");
		}
		
		public void KK(string value) {
			wx.M(settings, "AsyncMDNUrl", value);
		}
		
		public string hi() {
			return (String)wx.M(settings, "SSLCertPassword");
		}
		
		public string hw() {
			return (String)wx.M(settings, "Url");
		}
		
		public void KF(string value) {
			wx.M(settings, "Url", value);
		}
		
		public string hF() {
			return (String)wx.M(settings, "Organization");
		}
		
		public void KW(string value) {
			wx.M(settings, "Organization", value);
		}

		/// <summary>
		/// Null unless EncryptionCert is set; MakeCert handles a missing type, password or subject.
		/// </summary>
		public CertificateObject hG() {
			string storeType = (string)wx.M(settings, "EncryptionCertStoreType");
			string subject = (string)wx.M(settings, "EncryptionCertSubject");
			string store = (string)wx.M(settings, "EncryptionCert");
			if (store == null) {
				return null;
			} else {
				string password = (string)wx.M(settings, "EncryptionCertPassword");
				return MakeCert(storeType, store, password, subject);
			}
		}
		
		/// <summary>
		/// The store type is saved as decimal text for MakeCert to parse, which turns off
		/// path-based inference. The signing and SSL pairs follow the same pattern.
		/// </summary>
		public void Kv(CertificateObject cert) {
			wx.M(settings, "EncryptionCertStoreType", "" + cert.r());
			wx.M(settings, "EncryptionCert", Pb.Dj(cert.T()));
			wx.M(settings, "EncryptionCertPassword", cert.b());
			wx.M(settings, "EncryptionCertSubject", cert.pT());
		}

		public CertificateObject hC() {
			string storeType = (string)wx.M(settings, "SigningCertStoreType");
			string subject = (string)wx.M(settings, "SigningCertSubject");
			string store = (string)wx.M(settings, "SigningCert");
			if (store == null) {
				return null;
			} else {
				string password = (string)wx.M(settings, "SigningCertPassword");
				return MakeCert(storeType, store, password, subject);
			}
		}
		
		public void Ks(CertificateObject cert) {
			wx.M(settings, "SigningCertStoreType", "" + cert.r());
			wx.M(settings, "SigningCert", Pb.Dj(cert.T()));
			wx.M(settings, "SigningCertPassword", cert.b());
			wx.M(settings, "SigningCertSubject", cert.pT());
		}
		
		public CertificateObject hS() {
			string storeType = (string)wx.M(settings, "SSLCertStoreType");
			string subject = (string)wx.M(settings, "SSLCertSubject");
			string store = (string)wx.M(settings, "SSLCert");
			if (store == null) {
 				return null;
			} else {
 				string password = (string)wx.M(settings, "SSLCertPassword");
				return MakeCert(storeType, store, password, subject);
			}
		}
		public void Km(CertificateObject cert) {
			wx.M(settings, "SSLCertStoreType", "" + cert.r());
			wx.M(settings, "SSLCert", Pb.Dj(cert.T()));
			wx.M(settings, "SSLCertPassword", cert.b());
			wx.M(settings, "SSLCertSubject", cert.pT());
		}

		public bool Pr() {
			return this.IsTrue((String)wx.M(settings, "OptionSign"));
		}

		public void KO(bool value) {
			wx.M(settings, "OptionSign", ToBoolString(value));
		}

		public bool Ph() {
			return this.IsTrue((String)wx.M(settings, "OptionEncrypt"));
		}
		
		public void KB(bool value) {
			wx.M(settings, "OptionEncrypt", ToBoolString(value));
		}
		
		public bool PP() {
			return this.IsTrue((String)wx.M(settings, "OptionCompress"));
		}
		
		public void KG(bool value) {
			wx.M(settings, "OptionCompress", ToBoolString(value));
		}
		
		public bool PJ() {
			return this.IsTrue((String)wx.M(settings, "RequireSign"));
		}
		
		public void KU(bool value) {
			wx.M(settings, "RequireSign", ToBoolString(value));
		}
		
		public bool PD() {
			return this.IsTrue((String)wx.M(settings, "RequestMDN"));
		}
		
		public void Kc(bool value) {
			wx.M(settings, "RequestMDN", ToBoolString(value));
		}
		
		public bool Pa() {
			return this.IsTrue((String)wx.M(settings, "RequireEncrypt"));
		}
		
		public void KQ(bool value) {
			wx.M(settings, "RequireEncrypt", ToBoolString(value));
		}
		
		/// <summary>
		/// An absent or empty value counts as true here and in Pq, while the flags above treat
		/// absent as false.
		/// </summary>
		public bool Px() {
			String value = (String)wx.M(settings, "RequestMDNSigned");
			if (!(value != null && !value.Equals(""))) {
				return true;
			} else {
				return this.IsTrue((String)wx.M(settings, "RequestMDNSigned"));
			}
		}
		
		public void KD(bool value) {
			wx.M(settings, "RequestMDNSigned", ToBoolString(value));
		}
		
		public bool Pq() {
			String value = (String)wx.M(settings, "RequestMDNSynchronous");
			if (!(value != null && !value.Equals(""))) {
				return true;
			} else {
				return this.IsTrue((String)wx.M(settings, "RequestMDNSynchronous"));
			}
		}
		
		public void KR(bool value) {
			wx.M(settings, "RequestMDNSynchronous", ToBoolString(value));
		}

		/////////////
		// Methods //
		/////////////
		public new void KN(string name) {
			// Notify is on, so the owner hears FirePartnerDirectory; internal reopens pass false.
			this.OpenProfile(name, true);
		}
		
		/// <summary>
		/// partnerName changes even when 602 is thrown. The current table is saved under this name,
		/// whichever profile it came from.
		/// </summary>
		public new void Ky(string name) {
			partnerName = name;
			if (dataDir == null || dataDir.Length == 0) {
				throw new EdiEngineException(602, "This operation requires data directory to be set.");
			}
			if (Pb.fq(name, "self")) {
				this.SaveSelf();
			} else {
				SavePartner(name);
			}
		}

		/// <summary>
		/// Both branches empty the table; "self" also rewrites me.cfg as an empty profile.
		/// </summary>
		public new void Kt(string name) {
			partnerName = "";
			if (dataDir == null || dataDir.Length == 0) {
				throw new EdiEngineException(602, "This operation requires data directory to be set.");
			}
			if (Pb.fq(name, "self")) {
				this.ResetSelf();
			} else {
				RemovePartner(name);
			}
		}
		
		/// <summary>
		/// The finally block reopens the previous partner even when loading fails; with none, the
		/// named profile stays loaded.
		/// </summary>
		public new string KI(string name) {
			string current = partnerName;
			if (dataDir == null || dataDir.Length == 0) {
				throw new EdiEngineException(602, "This operation requires data directory to be set.");
			}
			string xml = "";
			try {
				this.OpenProfile(name, true);
				if (name.Equals("self")) {
					TextBuilder builder = BuildProfile("MyInfo", true);
					xml = builder.H();
				} else {
					TextBuilder builder = BuildProfile("PartnerInfo", true);
					xml = builder.H();	
				}
			}
			finally {
				if (current != null && !current.Equals("")) {
					this.OpenProfile(current, false);
				}				
			}
			return xml;
		}
		
		/// <summary>
		/// Merges an XML string into the current table, and its root sets partnerName. Only
		/// EdiEngineException is rewrapped as 607; other exceptions pass through.
		/// </summary>
		public new void Ka(String aggregate) {
			try {
				this.LoadProfile(aggregate, null, false);
			} catch (EdiEngineException ex) {
				throw new EdiEngineException(607, "Invalid aggregate: " + EdiEngineException.G(ex));
			}
		}
		
		/// <summary>
		/// Calls FirePartner with hF() and hw() for each subfolder whose Organization matches its
		/// decoded name per Pb.fq. Failing entries are skipped, and if wP() is false for dataDir
		/// the method throws 601.
		/// </summary>
		public new void PV() {
			String current = partnerName;
			if (dataDir == null || dataDir.Length == 0) {
				throw new EdiEngineException(602, "This operation requires data directory to be set.");
			}
			FilePath dir = new FilePath(dataDir);
			try {
				if (dir.wP()) {
					String[] entries = dir.wE();
					if (entries != null) {
						for (int index = 0; index < entries.Length; index++) {
							try {
								FilePath entry = new FilePath(dir.ww(), entries[index]);
								if (entry.wP()) {
									this.OpenProfile(this.DecodeName(entries[index]), false);
									String organization = hF();
									if (owner != null && Pb.fq(organization, this.DecodeName(entries[index]))) {
										owner.FirePartner(hF(), this.hw());
									}
								}
							} catch (System.Exception) {
							}
						}
					}
				} else {
					throw new EdiEngineException(601, "Cannot access data directory.");
				}
			} finally {
				if (current != null && !current.Equals("")) {
					this.OpenProfile(current, false);
				}
			}
		}
	
		/// <summary>
		/// Raw access by element name; a key set through l is saved as an element of that name.
		/// </summary>
		public new string KE(string name) {
			return (String)wx.M(settings, name);
		}
		
		public new void l(string name, string value) {
			wx.M(settings, name, value);
		}
		
		public new void PT() {
			if (owner != null) {
				for (IEnumerator keys = wx.A(settings); keys.MoveNext();) {
					String key = (String)keys.Current;
					String value = (String)wx.M(settings, key);
					owner.FireProperty(key, value);
				}
			}
		}
		
		/// <summary>
		/// Repeats LoadProfile's two parser calls, then restores the field defaults; settings is
		/// cleared in place.
		/// </summary>
		public new void PE() {
			parser.Ok(); parser.Qr(true);
			dataDir = "";
			partnerName = "";
			createFolders = true;
			settings.Clear();
		}
		
		/// <summary>
		/// Does nothing, like every event override below except FireError.
		/// </summary>
		public new void Eh(string text) {
		}
		
		public new void Ek(string text) {
		}
		
		/////////////////////
		// Override events //
		/////////////////////
		public new void k(string name, string value, string extra, bool flag) {
		}
		
		public new void EQ(string text) {
		}
		
		/// <summary>
		/// Errors go to the owner when there is one and are dropped otherwise.
		/// </summary>
		public override void FireError(int code, string description) {
			if (owner != null) {
				owner.FireError(code, description);
			}
		}
		
		public new void L(string text, string[] values) {
		}

		public new void Ep(string text) {
		}
		
		public new void EV(string text) {
		}
		
		public new void EX(string text) {
		}
		
		public new void I(string name, string value) {
		}
		
		public new void Q(string name, string value, string extra, bool flag) {
		}
		
		public new void Y(string name, string value) {
		}
	}
}
