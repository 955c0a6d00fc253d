/*
 * Acts as a CardDAV client on top of its base class. It holds one contact's vCard fields, builds
 * vCard text and CardDAV XML request bodies, and parses multistatus and vCard replies back into
 * those fields. When the constructor is given a UjR, it also forwards transport events to that
 * owner. Incoming vCards are turned into XML by VCardToXml, then read by ReadContact; outgoing
 * contacts come from BuildVCard unless an unchanged raw vCard is cached. The rawVCard cache is
 * shared state: every vCard field setter empties it, and ParseVCard refills it after reading. jv
 * and jc restore the depth and property list they change in finally blocks.
 */
using System;
using System.Windows.Forms;
namespace ipw240T
{
	/// <summary>
	/// This is an internal class used by CardDAV.
	/// </summary>
	internal sealed class UbY:UEq
	{
		#region membervariables
		/// <summary>
		/// AddressbookHomeSet.
		/// </summary>
		private string addressbookHomeSet;

		/// <summary>
		/// ServerProductId.
		/// </summary>
		private string serverProductId;

		/// <summary>
		/// ServerVersion.
		/// </summary>
		private string serverVersion;

		/// <summary>
		/// Language of the addressbook description.
		/// </summary>
		private string descriptionLanguage;

		/// <summary>
		/// Status of the current response item.
		/// </summary>
		private string responseStatus;
		/// <summary>
		/// Backs the DebugTrace setting in Ys. When true, ParseVCard passes the converted XML
		/// through kP with direction 0, so it surfaces through the owner's FireTransfer.
		/// </summary>
		internal bool tnb = false;

		/// <summary>
		/// Owning component.
		/// </summary>
		private UjR component;

		/// <summary>
		/// AddressDetails.
		/// </summary>
		private Brinelin filter = new Brinelin();

		/// <summary>
		/// Addressbooks.
		/// </summary>
		private XXw addressbooks = new XXw();

		/// <summary>
		/// AddressLabels.
		/// </summary>
		private string addressLabels;

		/// <summary>
		/// Agent.
		/// </summary>
		private string agent;

		/// <summary>
		/// Anniversary.
		/// </summary>
		private UbR anniversary;

		/// <summary>
		/// Birthday.
		/// </summary>
		private UbR birthday;

		/// <summary>
		/// Categories.
		/// </summary>
		private string categories;

		/// <summary>
		/// Classification.
		/// </summary>
		private string classification;

		/// <summary>
		/// ContactDetails.
		/// </summary>
		private string contactData;

		/// <summary>
		/// ContactETag.
		/// </summary>
		private string contactETag;

		/// <summary>
		/// ContactFN.
		/// </summary>
		private string formattedName;

		/// <summary>
		/// ContactGender.
		/// </summary>
		private string gender;

		/// <summary>
		/// GeoLocation.
		/// </summary>
		private string geoLocation;

		/// <summary>
		/// IMPPs.
		/// </summary>
		private string impps;

		/// <summary>
		/// Kind.
		/// </summary>
		private string kind;

		/// <summary>
		/// Logo.
		/// </summary>
		private string logo;

		/// <summary>
		/// Mailer.
		/// </summary>
		private string mailer;

		/// <summary>
		/// Member.
		/// </summary>
		private string members;

		/// <summary>
		/// Name.
		/// </summary>
		private string contactName;

		/// <summary>
		/// Nickname.
		/// </summary>
		private string nickname;

		/// <summary>
		/// Note.
		/// </summary>
		private string note;

		/// <summary>
		/// Org.
		/// </summary>
		private string org;

		/// <summary>
		/// ProductId.
		/// </summary>
		private string productId;

		/// <summary>
		/// PublicKey.
		/// </summary>
		private string publicKey;

		/// <summary>
		/// Related.
		/// </summary>
		private string related;

		/// <summary>
		/// RevisionTime.
		/// </summary>
		private string revisionTime;

		/// <summary>
		/// Role.
		/// </summary>
		private string role;

		/// <summary>
		/// SortString.
		/// </summary>
		private string sortString;

		/// <summary>
		/// Sound.
		/// </summary>
		private string sound;

		/// <summary>
		/// Timezone.
		/// </summary>
		private string timezone;

		/// <summary>
		/// Title.
		/// </summary>
		private string title;

		/// <summary>
		/// UID.
		/// </summary>
		private string uid;

		/// <summary>
		/// URL.
		/// </summary>
		private string contactUrl;

		/// <summary>
		/// vCard version.
		/// </summary>
		private string version;

		/// <summary>
		/// XML.
		/// </summary>
		private string xmlData;

		/// <summary>
		/// Addresses.
		/// </summary>
		private XXw addresses = new XXw();

		/// <summary>
		/// EmailAddresses.
		/// </summary>
		private XXw emailAddresses = new XXw();

		/// <summary>
		/// Languages.
		/// </summary>
		private XXw languages = new XXw();

		/// <summary>
		/// PhoneNumbers.
		/// </summary>
		private XXw phoneNumbers = new XXw();
		/// <summary>
		/// Raw vCard text last parsed or exported. While it is non-empty and the custom properties
		/// still match their snapshot, jI and fR reuse it instead of rebuilding from the fields.
		/// Any field setter resets it to empty.
		/// </summary>
		private string rawVCard = "";

		/// <summary>
		/// Photo.
		/// </summary>
		private UbR photo;
		/// <summary>
		/// Live list of X- properties returned by K(). Additions made straight through that list do
		/// not clear rawVCard, which is why HasCachedVCard compares it against a snapshot.
		/// </summary>
		private XXw customProperties = new XXw();
		/// <summary>
		/// Snapshot of customProperties taken by CacheVCard. A null value here is treated as an
		/// empty list by HasCachedVCard.
		/// </summary>
		private XXw cachedCustomProperties = new XXw();
		#endregion
       
		/// <summary>
		/// Creates a new UbY object.
		/// </summary>
		public UbY(object csharpIPPort,object data):base(csharpIPPort,data)
		{
			// Events are forwarded only when the owner is a UjR; otherwise component stays null
			// and every Fire call below is skipped.
			if(csharpIPPort is UjR)
				component=(UjR)csharpIPPort;
			// A failing default setup raises XUZ, which is swallowed here so construction still
			// succeeds, possibly with partial defaults.
			try
			{
				// Set the defaults
				Ds();
			}
			catch(XUZ)
			{
			}
		}

		
		/// <summary>
		/// Fires ContactDetails once per parsed or queried contact. ParseVCard and
		/// ParseQueryResponse both route through here.
		/// </summary>
		public void o(string uri,string status,string eTag,string data)
		{
			if(component!=null)
				component.FireContactDetails(uri,status,eTag,data);
		}

		public override void et(int code,string description)
		{
			if(component!=null)
			component.FireError(code,description);
		}

		/// <summary>
		/// The Transfer event is fired before the base handling runs. The third argument comes from
		/// the ubq entry for the same direction.
		/// </summary>
		public override void kP(int direction,long bytesTransferred,byte[] text)
		{
			if(component!=null)
			component.FireTransfer(direction,bytesTransferred,ubq[direction].p(bytesTransferred),text);
			base.kP(direction,bytesTransferred,text);
		}

		public override void IW(string connectionEvent,int statusCode,string description,string extra)
		{
			if(component!=null)
			component.FireConnectionStatus(connectionEvent,statusCode,description);
		}

		public override void eR(int statusCode,string description)
		{
			if(component!=null)
			component.FireConnected(statusCode,description);
		}

		/// <summary>
		/// Header and SetCookie events are forwarded only while wge is null, as well as requiring
		/// an owner.
		/// </summary>
		public override void eI(string field,string value)
		{
			if(component!=null && wge==null)
				component.FireHeader(field,value);
		}

		public override void es(string location,bool[] accept)
		{
			if(component!=null)
			component.FireRedirect(location,accept);
		}

		public override void kc(string httpVersion,int statusCode,string description)
		{
			if(component!=null)
			component.FireStatus(httpVersion,statusCode,description);
		}

		public override void Yc(int direction)
		{
			if(component!=null)
			component.FireStartTransfer(direction);
		}

		public override void YD(int direction)
		{
			if(component!=null)
			component.FireEndTransfer(direction);
		}

		public override void X(string name,string value,string expires,string domain,string path,bool secure)
		{
			if(component!=null && wge==null)
				component.FireSetCookie(name,value,expires,domain,path,secure);
		}

		/// <summary>
		/// Unlike the other forwarders, the base handling runs first and FireDisconnected
		/// afterwards.
		/// </summary>
		public override void ek(int statusCode,string description)
		{
			base.ek(statusCode,description);
			if(component!=null)
			{
			component.FireDisconnected(statusCode,description);
			}
		}
		public override void kD(int logLevel,string message,string logType)
		{
			if(component!=null)
			{
			component.FireLog(logLevel,message,logType);
			}
		}

		/// <summary>
		/// BuildQuery replaces a null filter with a new Brinelin, so setting null through Yj does
		/// not break queries.
		/// </summary>
		public Brinelin x()
		{
			return filter;
		}
		public void Yj(Brinelin value)
		{
			filter=value;
		}

		/// <summary>
		/// Returns the live list rather than a copy. Items added here are written by WriteContact,
		/// and they invalidate the cache only when HasCachedVCard next compares snapshots.
		/// </summary>
		public XXw K()
		{
			return this.customProperties;
		}

		public XXw q()
		{
			return addressbooks;
		}

		public UbR p()
		{
			return anniversary;
		}

		/// <summary>
		/// Each vCard field setter first empties rawVCard, so the next jI or fR rebuilds the text
		/// from the fields.
		/// </summary>
		public void YG(UbR value)
		{
			rawVCard="";
			anniversary=value;
		}

		public UbR V()
		{
			return birthday;
		}

		public void YH(UbR value)
		{
			rawVCard="";
			birthday=value;
		}

		public string h()
		{
			return contactETag;
		}

		/// <summary>
		/// Does not clear rawVCard, because the ETag is not written into the vCard body.
		/// </summary>
		public void Yu(string value)
		{
			contactETag=value;
		}

		public string U()
		{
			return formattedName;
		}

		public void YL(string value)
		{
			rawVCard="";
			formattedName=value;
		}

		public string T()
		{
			return gender;
		}

		public void YM(string value)
		{
			rawVCard="";
			gender=value;
		}

		public string E()
		{
			return kind;
		}

		public void Ya(string value)
		{
			rawVCard="";
			kind=value;
		}

		public string i()
		{
			return contactName;
		}

		public void YO(string value)
		{
			rawVCard="";
			contactName=value;
		}

		public string m()
		{
			return nickname;
		}

		public void Yn(string value)
		{
			rawVCard="";
			nickname=value;
		}

		public string J()
		{
			return note;
		}

		public void Yf(string value)
		{
			rawVCard="";
			note=value;
		}

		public string z()
		{
			return org;
		}

		public void YQ(string value)
		{
			rawVCard="";
			org=value;
		}

		public string fx()
		{
			return role;
		}

		public void YX(string value)
		{
			rawVCard="";
			role=value;
		}

		public string ff()
		{
			return title;
		}

		public void YZ(string value)
		{
			rawVCard="";
			title=value;
		}

		public string fK()
		{
			return uid;
		}

		public void jW(string value)
		{
			rawVCard="";
			uid=value;
		}

		public string fq()
		{
			return version;
		}

		public void jt(string value)
		{
			rawVCard="";
			version=value;
		}

		/// <summary>
		/// These four lists are live references. ResetContact replaces them with new instances, so
		/// a list fetched before a reset no longer belongs to the contact.
		/// </summary>
		public XXw fp()
		{
			return addresses;
		}

		public XXw fW()
		{
			return emailAddresses;
		}

		public XXw fV()
		{
			return languages;
		}

		public XXw fn()
		{
			return phoneNumbers;
		}

		public UbR fh()
		{
			return photo;
		}

		public void jR(UbR value)
		{
			rawVCard="";
			photo=value;
		}
		/// <summary>
		/// Adding through this method clears rawVCard directly, unlike adding through K(). The list
		/// is recreated if ClearCachedVCard-style nulling left it empty.
		/// </summary>
		public void o(string name,string value)
		{
            rawVCard = "";
			if(this.customProperties==null)
				this.customProperties=new XXw();
			this.customProperties.Add(new UbR(name,value));
		}

		public void V(string url,string data)
		{
			this.p(url,data);
		}

		/// <summary>
		/// Clears the previous response fields, then sends the MKCOL method name with the XML body
		/// from BuildMkcol.
		/// </summary>
		public void b(string url,string displayName,string description)
		{
			ClearResponse();
			V(url,"MKCOL",BuildMkcol(displayName,description));
		}

		/// <summary>
		/// Uploads the current contact as text/vcard. The body is the cached raw vCard when
		/// HasCachedVCard allows it, otherwise freshly built text. After the request, contactETag
		/// takes the ETag header from the response.
		/// </summary>
		public void jI(string url)
		{
			ClearResponse();
			this.Lb();
			AT("text/vcard");
			this.d(base.z().F());
			// HasCachedVCard may itself clear the cache as a side effect, so it must be evaluated
			// before choosing the body.
			if(HasCachedVCard())
				AH(XUq.bo(rawVCard));
			else
				AH(XUq.bo(BuildVCard()));
			base.YY(url);
			base.jQ(5);
			UpdateETag();
		}

		public void js(string url)
		{
			VV(url);
		}

		/// <summary>
		/// Same call as js, followed by UpdateETag, so contactETag reflects this response; js
		/// leaves the previous value.
		/// </summary>
		public void jk(string url)
		{
			VV(url);
			UpdateETag();
		}

		/// <summary>
		/// Returns vCard text without sending anything. A cached raw vCard must contain the ordinal
		/// text BEGIN:VCARD or error 704 is thrown. Otherwise the text is built from the fields and
		/// also stored in contactData.
		/// </summary>
		public string fR()
		{
			if(HasCachedVCard())
			{
				string marker="BEGIN:VCARD";
				int position=rawVCard.IndexOf(marker,StringComparison.Ordinal);
				if(position==(-1))
					throw new XUZ(704,"Unable to export this item. Missing BEGIN:VCARD.");
				// Re-caching refreshes the custom-property snapshot so later HasCachedVCard checks
				// compare against the current list.
				this.CacheVCard(rawVCard);
				return rawVCard;
			}
			else
			{
				contactData=BuildVCard();
				return contactData;
			}
		}

		/// <summary>
		/// Resets the contact and response state before issuing a request with the OPTIONS string
		/// set.
		/// </summary>
		public void jB(string url)
		{
			ResetContact();
			this.Lb();
			base.YY(url);
			Rz("OPTIONS");
			this.d(base.z().F());
			try
			{
				Aw(1);
			}
			finally
			{
				// The method string is reset to empty even when Aw throws, so later requests do
				// not inherit OPTIONS.
				Rz("");
			}
		}

		/// <summary>
		/// Runs an addressbook-query REPORT at depth 2 and fires ContactDetails for each result.
		/// </summary>
		public void jv(string url)
		{
			ResetContact();   
			// base.T() is the same value the Depth setting reads in Ys; it is restored in finally
			// whatever the REPORT does.
			int savedDepth=base.T(); 
			try
			{
				V(2);
				V(url,"REPORT",BuildQuery());
			}
			finally
			{
				V(savedDepth);
			}
			// Parsing happens after the depth is restored, so a parse exception cannot leave depth
			// at 2.
			ParseQueryResponse(url);
		}

		/// <summary>
		/// Fetches one resource, decodes the response body into contactData, and parses it.
		/// ParseVCard then caches it and fires ContactDetails.
		/// </summary>
		public void je(string url)
		{
			ResetContact();
			kz(url);
			contactData=XUq.bk(this.Ec());
			this.ParseVCard(contactData);
		}

		/// <summary>
		/// Parses caller-supplied vCard text without any request. The text becomes both contactData
		/// and the raw cache.
		/// </summary>
		public void jP(string data)
		{
			ResetContact();
			contactData=data;
			this.ParseVCard(data);
		}

		/// <summary>
		/// Discovers addressbooks in three requests. First it asks url for current-user-principal.
		/// It then asks that principal, made absolute against url, for addressbook-home-set.
		/// Finally it lists the home set with the caller's properties. The shared property list
		/// returned by o() is borrowed for the first two requests and restored in finally.
		/// </summary>
		public void jc(string url)
		{
			// Store the existing property list.
			XXw savedProps=new XXw();
			XXw props=this.o();
			ULc reader=new ULc();
			UoK xml=new UoK(component,new object());
			xml.Lr(true);
			int savedDepth=base.T(); 
			// Copies the caller's properties so the list can be cleared for the discovery requests
			// and put back afterwards.
			for(int i=0;i<props.Count;i++)
				savedProps.Add(props[i]);
			try
			{
				props.Clear();
				// The first two requests run at whatever depth was already in effect; depth 2 is
				// set only before the final listing.
				props.Add(new UvM("current-user-principal"));
				VU(url);
				xml.Lb(XUq.bk(this.Ec()));
				string principal=reader.b(xml,"/multistatus/response/propstat/prop/current-user-principal/href");
				props.Clear();
				UvM prop=new UvM("urn:ietf:params:xml:ns:carddav","addressbook-home-set");
				
				props.Add(prop);
				// A relative href from the server, such as one starting with a slash, is joined to
				// the scheme and host of url by MakeAbsolute.
				VU(MakeAbsolute(url,principal));
				xml.bO();
				xml.Lr(true);
				xml.Lb(XUq.bk(this.Ec()));
				string homeSet=reader.b(xml,"/multistatus/response/propstat/prop/addressbook-home-set/href");
				addressbookHomeSet=MakeAbsolute(url,homeSet);
				props.Clear();
				int count;
				for(int i=0;i<savedProps.Count;i++)
					props.Add(savedProps[i]);
				V(2);
				// If the caller requested no properties, five defaults are asked for:
				// resourcetype, displayname, getctag, addressbook-description and
				// max-resource-size.
				if(props.Count==0)
				{
					// No props requested. Default to these.
					prop=new UvM("","resourcetype");
					props.Add(prop);
					prop=new UvM("","displayname");
					props.Add(prop);
					prop=new UvM("http://calendarserver.org/ns/","getctag");
					props.Add(prop);
					prop=new UvM("urn:ietf:params:xml:ns:carddav","addressbook-description");
					props.Add(prop);
					prop=new UvM("urn:ietf:params:xml:ns:carddav","max-resource-size");
					props.Add(prop);
				}
				VU(addressbookHomeSet);
				xml.bO();
				xml.Lr(true);
				xml.Lb(XUq.bk(this.Ec()));
				// The old list is cleared only once the final response has been loaded. A failure
				// in the discovery steps therefore keeps the previous addressbooks.
				addressbooks.Clear();
				if(!xml.LS("/multistatus"))
					throw new XUZ(202,"Invalid response received");
				xml.Lp("/multistatus");
				count=xml.bV();   
				for(int i=1;i<=count;i++)
				{
					// Paths here are 1-based. Responses whose resourcetype lacks an addressbook
					// element, such as the home set itself, are skipped.
					if(!xml.LS("/multistatus/response["+i.ToString()+"]/propstat/prop/resourcetype/addressbook"))
						continue;
					UbX book=new UbX();
					book.eB("href",ResolveHref(url,reader.b(xml,"/multistatus/response["+i.ToString()+"]/href")));
					xml.Lp("/multistatus/response["+i.ToString()+"]/propstat/prop");
					XXw children=xml.bS();
					for(int j=0;j<children.Count;j++)
					{
						UoM child=(UoM)children[j];
						// Only property elements without nested content are stored on the book,
						// keyed by element name; container properties like resourcetype are left
						// out.
						if(child.F()>0)
							continue;
						else
							book.eB(child.J(),child.q());
					}
					addressbooks.Add(book);
				}
            }
            finally
            {
                // Restores the caller's property list and depth even when a request or the XML
                // check throws.
                props.Clear();
                for (int i = 0; i < savedProps.Count; i++)
                    props.Add(savedProps[i]);
                V(savedDepth);
            }
		}

		public void C(string name,string value)
		{
			d(name,value);
		}

		/// <summary>
		/// Sets the Component's properties to their default values.
		/// </summary>
		public override void Ds()
		{
			// The base defaults are applied first, then the contact, addressbook list and filter
			// are reset.
			base.Ds();
			AJ(true);
			base.Yk(60);
			addressbooks=new XXw();
			ResetContact();
			filter=new Brinelin();
			// Registers the D, C and CS namespace prefixes; Dk and CardDavPrefix fall back to D:
			// and C: when no other prefix is registered for those URIs.
			this.T("D","DAV:");
			this.T("C","urn:ietf:params:xml:ns:carddav");
			this.T("CS","http://calendarserver.org/ns/");  
			descriptionLanguage=""; 
			RJ(0);
		}
		/// <summary>
		/// Pushes the displayname and description of a stored addressbook back to the server. An
		/// index outside 0 to Count-1 throws error 202 before any request is made.
		/// </summary>
		public void N(string url,int index)
		{
			ClearResponse();
			if(index<0 || index>=addressbooks.Count)
			{
				throw new XUZ(202,"Invalid Addressbook index");
			}
			UbX book=(UbX)addressbooks[index];
			// base.q() is called both before and in finally, so the update runs between two
			// identical calls even on failure.
			base.q();
			try
			{
				// Each property is queued only when XUq.WW reports false for its value; if both
				// are skipped, VI still runs with no queued properties.
				if(!XUq.WW(book.d()))
				{
					UvM nameProp=new UvM("displayname");
					nameProp.A(1);
					nameProp.m(book.d());
					kJ(nameProp);
				}
				if(!XUq.WW(book.U()))
				{
					UvM descriptionProp=new UvM("urn:ietf:params:xml:ns:carddav","addressbook-description");
					descriptionProp.A(1);
					descriptionProp.m(book.U());
					kJ(descriptionProp);
				}
				VI(url);
			}
			finally
			{
				base.q();
			}
		}

		public void jD(string url)
		{
			this.jI(url);
		}
		/// <summary>
		/// Handles named settings. For each name, J() true returns the field; otherwise the value
		/// from g() is stored and an empty string is returned. Settings that feed the vCard also
		/// clear rawVCard. Unmatched names fall through to the base.
		/// </summary>
		protected internal override string Ys(XUL setting)
		{
			if(setting.N("AddressbookHomeSet"))
			{
				if(setting.J())
					return addressbookHomeSet;
				else
				{
					// AddressbookHomeSet, ServerVersion, ServerProductId and DebugTrace are not
					// written into the vCard, so setting them leaves rawVCard intact.
					addressbookHomeSet=setting.g();
					return "";
				}
			}
			else
				if(setting.N("AddressLabels"))
			{
				if(setting.J())
					return addressLabels;
				else
				{
					addressLabels=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Agent"))
			{
				if(setting.J())
					return agent;
				else
				{
					agent=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Categories"))
			{
				if(setting.J())
					return categories;
				else
				{
					categories=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Classification"))
			{
				if(setting.J())
					return classification;
				else
				{
					classification=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("ContactURL"))
			{
				if(setting.J())
					return contactUrl;
				else
				{
					contactUrl=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("GeoLocation"))
			{
				if(setting.J())
					return geoLocation;
				else
				{
					geoLocation=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("IMPPs"))
			{
				if(setting.J())
					return impps;
				else
				{
					impps=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Logo"))
			{
				if(setting.J())
					return logo;
				else
				{
					logo=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Mailer"))
			{
				if(setting.J())
					return mailer;
				else
				{
					mailer=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Member"))
			{
				if(setting.J())
					return members;
				else
				{
					members=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Related"))
			{
				if(setting.J())
					return related;
				else
				{
					related=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("PublicKey"))
			{
				if(setting.J())
					return publicKey;
				else
				{
					publicKey=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("RevisionTime"))
			{
				if(setting.J())
					return revisionTime;
				else
				{
					revisionTime=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("SortString"))
			{
				if(setting.J())
					return sortString;
				else
				{
					sortString=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Sound"))
			{
				if(setting.J())
					return sound;
				else
				{
					sound=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("Timezone"))
			{
				if(setting.J())
					return timezone;
				else
				{
					timezone=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("XML"))
			{
				if(setting.J())
					return xmlData;
				else
				{
					xmlData=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("FullRequest"))
			{
				// Read-only: the decoded request head and body, concatenated. A set request also
				// returns this text.
				return XUq.bk(twp)+XUq.bk(base.Y.C());
			}
			else
				if(setting.N("FullResponse"))
			{
				// Read-only: status line, headers and decoded body, separated by CRLF.
				return this.EF()+"\r\n"+this.Es()+"\r\n"+XUq.bk(this.Ec());
			}
			else
				if(setting.N("ServerVersion"))
			{
				if(setting.J())
					return serverVersion;
				else
				{
					serverVersion=setting.g();
					return "";
				}
			}
			else
				if(setting.N("ProductId"))
			{
				if(setting.J())
					return productId;
				else
				{
					productId=setting.g();
					rawVCard="";
					return "";
				}
			}
			else
				if(setting.N("ServerProductId"))
			{
				if(setting.J())
					return serverProductId;
				else
				{
					serverProductId=setting.g();
					return "";
				}
			}
			else
				if(setting.N("DebugTrace"))
			{
				if(setting.J())
					return tnb ? "True" : "False";
				else
				{
					tnb=setting.b();
					return "";
				}
			}
			else
				if(setting.N("AuthScheme"))
			{
				if(setting.J())
					return ""+Dr();
				else
				{
					Az(setting.l());
					return "";
				}
			}
			else
				if(setting.N("StatusLine"))
			{
				// StatusLine has no set branch; a set request drops through to base.Ys.
				if(setting.J())
					return this.EF();
			}
			else
				if(setting.N("Depth"))
			{
				// Reads and writes the same depth that jv and jc save and restore.
				if(setting.J())
					return base.T()+"";
				else
				{
					V(setting.l());
					return "";
				}
			}
 
			// We auto-delegate everything else
			return base.Ys(setting);
		}
		/// <summary>
		/// Builds the vCard in three fixed parts: BEGIN, PRODID and VERSION, then the contact
		/// lines, then END.
		/// </summary>
		private string BuildVCard()    
		{
			XUM buffer=new XUM();
			this.WriteHeader(buffer);
			this.WriteContact(buffer);
			WriteFooter(buffer);
			return buffer.o();
		}

		private void WriteHeader(XUM buffer)
		{
			base.AT("text/vcard");
			S(buffer,"BEGIN","VCARD");   
			S(buffer,"PRODID",productId);
			S(buffer,"VERSION",this.version);
		}

		private void WriteContact(XUM buffer)
		{
			// Empty fields produce no line, because S and T skip empty values. Fields stored by
			// ReadRawValue are written with h so their parameters survive a round trip.
			S(buffer,"UID",fK());
			if(this.p()!=null)
				T(buffer,"ANNIVERSARY",this.p().U(),this.p().T());
			if(this.V()!=null)
				T(buffer,"BDAY",this.V().U(),this.V().T());
			S(buffer,"FN",U());
			S(buffer,"GENDER",this.T());
			S(buffer,"KIND",this.E());
			S(buffer,"N",i());
			S(buffer,"NICKNAME",m());
			S(buffer,"NOTE",J());
			S(buffer,"ORG",z());
			S(buffer,"ROLE",fx());
			S(buffer,"TITLE",ff());
			if(this.fh()!=null)
				T(buffer,"PHOTO",this.fh().U(),this.fh().T());
			// For example, a logo stored as ;ENCODING=b:abc is written as LOGO;ENCODING=b:abc,
			// while plain text abc becomes LOGO:abc.
			h(buffer,"AGENT",this.agent);
			S(buffer,"CATEGORIES",categories);
			S(buffer,"CLASS",classification);
			S(buffer,"GEO",this.geoLocation);
			h(buffer,"LOGO",this.logo);
			S(buffer,"MAILER",this.mailer);
			h(buffer,"KEY",publicKey);
			S(buffer,"REV",revisionTime);
			S(buffer,"SORT-STRING",sortString);
			h(buffer,"SOUND",sound);
			h(buffer,"TZ",timezone);
			S(buffer,"URL",contactUrl);
			S(buffer,"XML",xmlData);
			XXw list=this.fp();
			for(int i=0;i<list.Count;i++)
			{
				UbR entry=(UbR)list[i];
				T(buffer,"ADR",entry.U(),entry.T());
			}
			list=this.fW();
			for(int i=0;i<list.Count;i++)
			{
				UbR entry=(UbR)list[i];
				T(buffer,"EMAIL",entry.U(),entry.T());
			}
			list=this.fV();
			for(int i=0;i<list.Count;i++)
			{
				UbR entry=(UbR)list[i];
				T(buffer,"LANG",entry.U(),entry.T());
			}
			list=this.fn();
			for(int i=0;i<list.Count;i++)
			{
				UbR entry=(UbR)list[i];
				T(buffer,"TEL",entry.U(),entry.T());
			}
			// Multi-valued text fields are kept as newline-joined strings; each line becomes its
			// own property, and empty lines are skipped by h.
			list=SplitLines(this.addressLabels);
			for(int i=0;i<list.Count;i++)
				h(buffer,"LABEL",(string)list[i]);
			list=SplitLines(impps);
			for(int i=0;i<list.Count;i++)
				h(buffer,"IMPP",(string)list[i]);
			list=SplitLines(members);
			for(int i=0;i<list.Count;i++)
				h(buffer,"MEMBER",(string)list[i]);
			list=SplitLines(related);
			for(int i=0;i<list.Count;i++)
				h(buffer,"RELATED",(string)list[i]);
			// Custom X- properties are written last, in list order.
			for(int i=0;i<this.customProperties.Count;i++)
			{
				UbR entry=(UbR)this.customProperties[i];
				T(buffer,entry.d(),entry.U(),entry.T());
			}
		}

		private void WriteFooter(XUM buffer)
		{
			S(buffer,"END","VCARD");
		}

		/// <summary>
		/// Clears only response-derived values and the resource location; the contact's own fields
		/// are kept.
		/// </summary>
		private void ClearResponse()
		{
			responseStatus=contactData=contactETag="";
			serverProductId=serverVersion="";
			this.YY("");
		}

		/// <summary>
		/// Returns every contact field to its empty state. VERSION returns to 4.0 and PRODID to the
		/// default product string. All lists are replaced, and the response state is cleared
		/// through ClearResponse.
		/// </summary>
		private void ResetContact()
		{
			this.customProperties=new XXw();
            rawVCard = "";
            version = "4.0";
            productId = "Example Vendor IPWorks CardDAV Component - www.vendor.example";
            addressLabels = "";
            agent = "";
			anniversary=null;
			birthday=null;
            categories = "";
            classification = "";
            contactData = "";
            contactETag = "";
            formattedName = "";
            gender = "";
            geoLocation = "";
            impps = "";
            kind = "";
            logo = "";
            mailer = "";
            members = "";
            contactName = "";
            nickname = "";
            note = "";
            org = "";
            publicKey = "";
            related = "";
            revisionTime = "";
            role = "";
            sortString = "";
            sound = "";
            timezone = "";
            title = "";
            uid = "";
            contactUrl = "";
            xmlData = "";
			addresses=new XXw();
			emailAddresses=new XXw();
			languages=new XXw();
			phoneNumbers=new XXw();
			photo=null;
			// contactData and contactETag are cleared twice, once above and once here; the order
			// has no effect.
			ClearResponse();
		}

		/// <summary>
		/// Nulling the snapshot is safe because HasCachedVCard substitutes an empty list for null.
		/// </summary>
		private void ClearCachedVCard()
		{
            rawVCard = "";
			cachedCustomProperties=null;
		}

		/// <summary>
		/// Empty or null data disables the cache. Otherwise each current custom property is copied
		/// through UbR.o into the snapshot before the raw text is stored.
		/// </summary>
		private void CacheVCard(string data)
		{
			if(data==null || data.Length==0)
				ClearCachedVCard();
			else
			{
				cachedCustomProperties=new XXw();
				for(int i=0;this.customProperties!=null && i<this.customProperties.Count;i++)
					cachedCustomProperties.Add(UbR.o(this.customProperties[i]));
				rawVCard=data;
			}
		}

		/// <summary>
		/// The cache is usable only if rawVCard is non-empty and the custom properties match the
		/// snapshot in count and pairwise under UbR.N. Any mismatch clears the cache and returns
		/// false. Other fields are not compared here; their setters clear rawVCard directly.
		/// </summary>
		private bool HasCachedVCard()
		{
			if(rawVCard!=null && rawVCard.Length>0)
			{
				XXw current=this.customProperties;
				XXw cached=cachedCustomProperties;
				if(current==null)
					current=new XXw();
				if(cached==null)
					cached=new XXw();
				// For example, one property added through K() after caching gives counts 1 and 0,
				// so the cache is dropped.
				if(current.Count!=cached.Count)
				{
					ClearCachedVCard();
					return false;
				}
				for(int i=0;i<current.Count;i++)
				{
					if(!UbR.N(current[i],cached[i]))
					{
						ClearCachedVCard();
						return false;
					}
				}
				return true;
			}
			else
			{
				ClearCachedVCard();
				return false;
			}
		}

		/// <summary>
		/// Builds the REPORT body. The prop section always asks for getetag, and asks for
		/// address-data only when filter.h() is true. The filter section holds an optional UID
		/// match, then one prop-filter per named property. Text from filter.d() is appended after
		/// the filter element, inside addressbook-query.
		/// </summary>
		private string BuildQuery()
		{
			XUM buffer=new XUM();
			string davPrefix=Dk();   
			string cardPrefix=CardDavPrefix();
			buffer.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<"+cardPrefix+"addressbook-query"+this.w()+">\r\n");
			g(buffer,davPrefix,"prop");
			if(filter==null)
				filter=new Brinelin();
			p(buffer,davPrefix,"getetag","");
			if(filter.h())
			{
				p(buffer,cardPrefix,"address-data","");
			}
			F(buffer,davPrefix,"prop");
            g(buffer, cardPrefix, "filter");    // default 'anyof'
            // A non-empty UID match adds one prop-filter named UID with a text-match child.
            if (filter.F().Length > 0)
            {
                l(buffer, cardPrefix, "prop-filter", "name=\"UID\"");
                p(buffer, cardPrefix, "text-match", filter.F());
                F(buffer, cardPrefix, "prop-filter");
            }
            if (filter.J().Length > 0)
            {
                // filter.l() is called before reading the parallel T and L lists; entry i of L is
                // the match text for the property named by entry i of T.
                filter.l();
                for (int i = 0; i < filter.T.Count; i++)
                {
                    string attribute = "name=\"" + (string)filter.T[i] + "\"";
                    string match = (string)filter.L[i];
                    if (match.Length > 0)
                    {
                        l(buffer, cardPrefix, "prop-filter", attribute);
                        p(buffer, cardPrefix, "text-match", match);
                        F(buffer, cardPrefix, "prop-filter");
                    }
                    else
                    {
                        // An empty match writes a self-closing prop-filter, for example
                        // <C:prop-filter name="EMAIL"/>, so only the property's presence is
                        // tested.
                        x(buffer, cardPrefix, "prop-filter", "", attribute);
                    }
                }
            }
            F(buffer, cardPrefix, "filter");

            buffer.F(filter.d());
			F(buffer,cardPrefix,"addressbook-query");
			return buffer.o();
		}
        private void ParseQueryResponse(string url)
		{
			// An empty body is reported through et with code 701 instead of throwing, so the
			// caller gets no contacts and no exception.
			if(Ec().Length==0)
			{
				// Empty response body? Can't be right.
				et(701,"Addressbook is empty.");
			}
			else
			{
				ULc reader=new ULc();
				UoK xml=new UoK(component,new object());
				xml.Lr(true);
				xml.LK(true);
				xml.Lb(XUq.bk(Ec()));
				xml.Lp("/");
				// The root element name must contain multistatus, or error 700 is thrown.
				if(xml.bj().IndexOf("multistatus",StringComparison.Ordinal)==-1)
					throw new XUZ(700,"Unrecognized response.");
				int count=xml.bV();
				// Paths here use a 0-based %i index, unlike the 1-based indices in jc.
				for(int i=0;i<count;i++)
				{
					// Each response starts from a fully reset contact, so fields from the previous
					// item never leak into the next event.
					ResetContact();
					this.YY(ResolveHref(url,reader.y(xml,"/multistatus/[%i]/href",i)));
					responseStatus=reader.y(xml,"/multistatus/[%i]/propstat/status",i);
					Yu(reader.y(xml,"/multistatus/[%i]/propstat/prop/getetag",i));
					contactData=reader.y(xml,"/multistatus/[%i]/propstat/prop/address-data",i);
					// When the propstat has no status, the response-level status is used instead.
					if(responseStatus.Length==0)
					{
						responseStatus=reader.y(xml,"/multistatus/[%i]/status",i);
					}
					// Exactly one ContactDetails event is attempted per response: ParseVCard fires
					// it when address-data exists, otherwise it is fired here with empty data.
					if(contactData.Length>0)
						ParseVCard(contactData);
					else
						o(DI(),responseStatus,h(),contactData);
					DR();
				}
			}
		}

        /// <summary>
        /// Converts the vCard to XML and reads application-level and contact fields from it. It
        /// then caches contactData as the raw vCard and fires ContactDetails. The caching must
        /// follow ReadContact, because the setters it calls clear rawVCard.
        /// </summary>
        private void ParseVCard(string data)
		{
			// Clean up the vCard
			string cleaned=VCardToXml(data);
			// With DebugTrace on, the converted XML, not the original vCard, is reported as
			// direction-0 transfer data.
			if(tnb)
			{
				kP(0,0,XUq.bo(cleaned));
			}
			UoK xml=new UoK(component,new object());
			xml.LK(true);
			xml.Lr(true);
			xml.Lb(cleaned);
			ULc reader=new ULc();
			// Application-level properties
			serverProductId=reader.b(xml,"/VCARD/PRODID");
			serverVersion=reader.b(xml,"/VCARD/VERSION");
			// A missing VERSION leaves version empty, and the check below restores 4.0.
			version=reader.b(xml,"/VCARD/VERSION");
			//Contact-level properties
			if(version.Length==0)
				version="4.0";
			ReadContact(xml,"/VCARD");
			CacheVCard(contactData);
			o(DI(),responseStatus,h(),contactData);
		}

        /// <summary>
        /// Reads single-valued properties by path, then walks every child element in order to
        /// collect repeated properties. Setters such as jW clear rawVCard; ParseVCard re-caches
        /// afterwards.
        /// </summary>
        private void ReadContact(UoK xml,string path)
		{
			ULc reader=new ULc();
			xml.Lp(path);
			// Assign all parts
			jW(reader.g(xml,path,"/UID"));
			YL(reader.g(xml,path,"/FN"));   
			YM(reader.g(xml,path,"/GENDER"));
			Ya(reader.g(xml,path,"/KIND"));
			YO(reader.g(xml,path,"/N"));
			Yn(reader.g(xml,path,"/NICKNAME"));
			Yf(reader.g(xml,path,"/NOTE"));
			YQ(reader.g(xml,path,"/ORG"));
			YX(reader.g(xml,path,"/ROLE"));
			YZ(reader.g(xml,path,"/TITLE"));
			// These fields keep their parameters inline through ReadRawValue, so h can write them
			// back unchanged.
			agent=ReadRawValue(xml,path+"/AGENT");
			categories=reader.g(xml,path,"/CATEGORIES");
			classification=reader.g(xml,path,"/CLASS");
			geoLocation=reader.g(xml,path,"/GEO");
			logo=ReadRawValue(xml,path+"/LOGO");
			mailer=reader.g(xml,path,"/MAILER");
			productId=reader.g(xml,path,"/PRODID");
			publicKey=ReadRawValue(xml,path+"/KEY");
			revisionTime=reader.g(xml,path,"/REV");
			sortString=reader.g(xml,path,"/SORT-STRING");
			sound=ReadRawValue(xml,path+"/SOUND");
			timezone=ReadRawValue(xml,path+"/TZ");
			contactUrl=reader.g(xml,path,"/URL");
			xmlData=reader.g(xml,path,"/XML");
			int count;
			// ANNIVERSARY, BDAY and PHOTO each become one UbR carrying the element name, text and
			// joined parameters; a missing element leaves the field null, as ResetContact set it.
			if(xml.La(path+"/ANNIVERSARY"))
			{
				UbR entry=new UbR();
				entry.i(xml.bj());
				entry.h(xml.bZ());
				// Attributes are joined as name=value pairs separated by semicolons; for example
				// TYPE=home and PREF=1 give TYPE=home;PREF=1.
				string parameters="";
				for(int i=0;i<xml.bg();i++)
				{
					parameters+=i==0?"":";";
					parameters+=xml.p(i)+"="+xml.z(i);
				}
				entry.U(parameters);
				YG(entry);
			}
			if(xml.La(path+"/BDAY"))
			{
				UbR entry=new UbR();
				entry.i(xml.bj());
				entry.h(xml.bZ());
				string parameters="";
				for(int i=0;i<xml.bg();i++)
				{
					parameters+=i==0?"":";";
					parameters+=xml.p(i)+"="+xml.z(i);
				}
				entry.U(parameters);
				YH(entry);
			}
			if(xml.La(path+"/PHOTO"))
			{
				UbR entry=new UbR();
				entry.i(xml.bj());
				entry.h(xml.bZ());
				string parameters="";
				for(int i=0;i<xml.bg();i++)
				{
					parameters+=i==0?"":";";
					parameters+=xml.p(i)+"="+xml.z(i);
				}
				entry.U(parameters);
				jR(entry);
			}
			// The cursor is moved back to the vCard root because the La checks above may have
			// moved it.
			xml.Lp(path);
			count=xml.bV();
			for(int index=1;index<=count;index++)
			{
				// Children are dispatched by element name. ADR, EMAIL, LANG and TEL are appended
				// to their lists, while LABEL, IMPP, MEMBER and RELATED are appended to
				// newline-joined strings. Names starting with X- become custom properties, and any
				// other name is ignored here.
				xml.Lp(path+"/["+index.ToString()+"]");
				if(xml.bj().Equals("ADR"))
				{
					UbR entry=new UbR();
					entry.i(xml.bj());
					entry.h(xml.bZ());
					string parameters="";
					for(int i=0;i<xml.bg();i++)
					{
						parameters+=i==0?"":";";
						parameters+=xml.p(i)+"="+xml.z(i);
					}
					entry.U(parameters);
					fp().Add(entry);
				}
				else
					if(xml.bj().Equals("EMAIL"))
				{
					UbR entry=new UbR();
					entry.i(xml.bj());
					entry.h(xml.bZ());
					string parameters="";
					for(int i=0;i<xml.bg();i++)
					{
						parameters+=i==0?"":";";
						parameters+=xml.p(i)+"="+xml.z(i);
					}
					entry.U(parameters);
					fW().Add(entry);
				}
				else
					if(xml.bj().Equals("LANG"))
				{
					UbR entry=new UbR();
					entry.i(xml.bj());
					entry.h(xml.bZ());
					string parameters="";
					for(int i=0;i<xml.bg();i++)
					{
						parameters+=i==0?"":";";
						parameters+=xml.p(i)+"="+xml.z(i);
					}
					entry.U(parameters);
					fV().Add(entry);
				}
				else
					if(xml.bj().Equals("TEL"))
				{
					UbR entry=new UbR();
					entry.i(xml.bj());
					entry.h(xml.bZ());
					string parameters="";
					for(int i=0;i<xml.bg();i++)
					{
						parameters+=i==0?"":";";
						parameters+=xml.p(i)+"="+xml.z(i);
					}
					entry.U(parameters);
					fn().Add(entry);
				}
				else
					if(xml.bj().Equals("LABEL"))
					addressLabels+=(addressLabels.Length==0?"":"\n")+ReadRawValue(xml);
				else
					if(xml.bj().Equals("IMPP"))
					impps+=(impps.Length==0?"":"\n")+ReadRawValue(xml);
				else
					if(xml.bj().Equals("MEMBER"))
					members+=(members.Length==0?"":"\n")+ReadRawValue(xml);
				else
					if(xml.bj().Equals("RELATED"))
					related+=(related.Length==0?"":"\n")+ReadRawValue(xml);
				else
					if(xml.bj().StartsWith("X-",StringComparison.Ordinal))
				{
					// X- elements go into the live customProperties list before ParseVCard
					// snapshots it, so a freshly parsed contact passes HasCachedVCard.
					UbR entry=new UbR();
					entry.i(xml.bj());
					entry.h(xml.bZ());
					string parameters="";
					for(int i=0;i<xml.bg();i++)
					{
						parameters+=i==0?"":";";
						parameters+=xml.p(i)+"="+xml.z(i);
					}
					entry.U(parameters);
					K().Add(entry);
				}
			}
		}

		/// <summary>
		/// Returns the DAV: prefix with a colon, D: by default. The loop does not stop at a match,
		/// so the last entry pairing DAV: with a non-empty prefix other than D wins; a registered
		/// d, for example, gives d:.
		/// </summary>
		protected internal override string Dk()
		{
			string prefix="D:";
			for(int i=0;i<vmh.Count;i++)
			{
                Uos ns = (Uos)vmh[i];
                if (ns.y().Equals("DAV:") && ns.g().Length > 0 && !ns.g().Equals("D"))
				{
                    prefix = ((Uos)vmh[i]).g() + ":";
				}
			}
			return prefix;
		}

		private string CardDavPrefix()
		{
			string prefix="C:";
			for(int i=0;i<vmh.Count;i++)
			{
                Uos ns = (Uos)vmh[i];
				if(ns.y().Equals("urn:ietf:params:xml:ns:carddav") && ns.g().Length>0 && !ns.g().Equals("C"))
				{
                    prefix = ((Uos)vmh[i]).g() + ":";
				}
			}
			return prefix;
		}

		/// <summary>
		/// Adds D, C and CS for the DAV:, CardDAV and calendarserver namespaces only when no entry
		/// uses that URI yet. Entries already registered with other prefixes are kept.
		/// </summary>
		protected internal override void DB()
		{
			bool hasDav=false;
			bool hasCardDav=false;
			bool hasCalendarServer=false;        
			for(int i=0;i<vmh.Count;i++)
			{
                Uos ns = (Uos)vmh[i];
				if("DAV:".Equals(ns.y()))
					hasDav=true;
				if("urn:ietf:params:xml:ns:carddav".Equals(ns.y()))
					hasCardDav=true;
				if("http://calendarserver.org/ns/".Equals(ns.y()))
					hasCalendarServer=true;
			}
			if(!hasDav)
				vmh.Add(new Uos("DAV:","D"));
			if(!hasCardDav)
				vmh.Add(new Uos("urn:ietf:params:xml:ns:carddav","C"));
			if(!hasCalendarServer)
				vmh.Add(new Uos("http://calendarserver.org/ns/","CS"));
		}

		/// <summary>
		/// Builds the MKCOL body. resourcetype always holds empty collection and addressbook
		/// elements. displayname and addressbook-description are added only when XUq.WW reports
		/// false. The description carries xml:lang from descriptionLanguage, or en when that is
		/// empty.
		/// </summary>
		private string BuildMkcol(string displayName,string description)
		{
			XUM buffer=new XUM();
			string davPrefix=Dk();
			string cardPrefix=CardDavPrefix();
			buffer.F("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			buffer.F("\r\n<"+davPrefix+"mkcol"+this.w()+">\r\n");
			buffer.F("<"+davPrefix+"set>\r\n<"+davPrefix+"prop>\r\n");
			g(buffer,davPrefix,"resourcetype");
			p(buffer,davPrefix,"collection",null);
			p(buffer,cardPrefix,"addressbook",null);
			F(buffer,davPrefix,"resourcetype");
			if(!XUq.WW(displayName))
				p(buffer,davPrefix,"displayname",displayName);
			if(!XUq.WW(description))
			{
				string langAttribute="xml:lang=\""+(descriptionLanguage.Length==0 ? "en" : descriptionLanguage)+"\"";
				x(buffer,cardPrefix,"addressbook-description",description,langAttribute);
			}
			buffer.F("</"+davPrefix+"prop>\r\n</"+davPrefix+"set>\r\n</"+davPrefix+"mkcol>\r\n");
			return buffer.o();
		}

		/// <summary>
		/// Takes the ETag header from the response headers; when none is present, contactETag
		/// becomes empty rather than keeping a stale value.
		/// </summary>
		private void UpdateETag()
		{
			UFF header=UsN.Pe(twz,"ETag");
			if(header==null)
				Yu("");
			else
				Yu(header.g());
		}

		#region static_helpers
		/// <summary>
		/// XML writers for request bodies. g and l open an element and F closes it. p and x write a
		/// leaf element. Every element ends with CRLF.
		/// </summary>
		internal static void g(XUM buffer,string prefix,string element)
		{
			l(buffer,prefix,element,"");
		}

		/// <summary>
		/// An attribute string not starting with a space gets one inserted before it.
		/// </summary>
		internal static void l(XUM buffer,string prefix,string element,string attributes)
		{
			buffer.F("<"+prefix+element);
			if(attributes.Length>0)
			{
				if(attributes[0]!=' ')
					buffer.q(' ');
				buffer.F(attributes);
			}
			buffer.F(">\r\n");
		}

		internal static void F(XUM buffer,string prefix,string element)
		{
			buffer.F("</"+prefix+element+">\r\n");
		}

		internal static void p(XUM buffer,string prefix,string element,string value)
		{
			x(buffer,prefix,element,value,"");
		}

		internal static void x(XUM buffer,string prefix,string element,string value,string attributes)
		{
			buffer.F("<"+prefix+element);
			if(attributes.Length>0)
			{
				if(attributes[0]!=' ')
					buffer.q(' ');
				buffer.F(attributes);
			}
			// A null or empty value produces a self-closing element, which is how p(...,null)
			// writes marker elements such as collection.
			if(value==null || value.Length==0)
			{
				buffer.F("/>\r\n");
			}
			else
				buffer.F(">"+value+"</"+prefix+element+">\r\n");
		}

		internal static void S(XUM buffer,string property,string value)
		{
			T(buffer,property,value,"");
		}

		/// <summary>
		/// Writes one vCard content line, and nothing at all for an empty value. For example,
		/// property TEL, value 123 and parameters TYPE=cell give TEL;TYPE=cell:123 followed by
		/// CRLF.
		/// </summary>
		internal static void T(XUM buffer,string property,string value,string parameters)
		{
			if(value!=null && value.Length>0)
			{
				buffer.F(property);
				if(parameters.Length>0)
					buffer.F(";"+parameters);
				buffer.F(":"+value+"\r\n");
			}
		}

		/// <summary>
		/// A value already starting with a semicolon carries its parameters and colon, so it is
		/// appended directly after the property name.
		/// </summary>
		internal static void h(XUM buffer,string property,string value)
		{
			if(value!=null && value.Length>0)
			{
				buffer.F(property);
				if(value.StartsWith(";",StringComparison.Ordinal))
					buffer.F(value+"\r\n");
				else
					buffer.F(":"+value+"\r\n");
			}
		}

		/// <summary>
		/// Joins path to the scheme and host part of url. The host ends at the first slash after
		/// ://, or at the end of url if there is none. For example, if :// is at index 5, the
		/// search for a slash starts at index 8.
		/// </summary>
		private static string MakeAbsolute(string url,string path)
		{
			int schemePosition=url.IndexOf("://",StringComparison.Ordinal);
			int position=url.IndexOf("/",schemePosition<0?0:schemePosition+3,StringComparison.Ordinal);
			// This covers a url with a host but no path; position becomes the full length, so the
			// whole url is the root.
			if(position<0&&schemePosition>=0&&url.Length>schemePosition+3)
				position=url.Length;
			// A url with neither :// nor any slash throws error 202.
			if(position<0)
				throw new XUZ(202,"Invalid URL: "+url);
			string root=XUq.z(url,0,position);
			path=XUq.o(path);
			// The path is given a leading slash so the root and path never run together.
			if(!path.StartsWith("/",StringComparison.Ordinal))
			{
				path="/"+path;
			}
			return root+path;
		}

		/// <summary>
		/// Only hrefs starting with a slash are joined to url's root; anything else is returned
		/// unchanged.
		/// </summary>
		private static string ResolveHref(string url,string href)
		{
			if(!href.StartsWith("/",StringComparison.Ordinal))
				return href;
			else
				return MakeAbsolute(url,href);
		}

		/// <summary>
		/// Turns vCard text into an XML document with one element per content line. BEGIN and END
		/// lines become opening and closing tags. Other lines become an element named by the text
		/// before the first semicolon, with the remaining parameters as attributes and the escaped
		/// value as text.
		/// </summary>
		private static string VCardToXml(string data)
		{
			// Clean up the vCard.
			XUM buffer=new XUM();
			XXw lines=new XXw();
			XXq normalized=new XXq();
			// Normalizes line breaks to CRLF: a lone LF gets a CR inserted before it, and a lone
			// CR gets an LF after it. For example, A, LF, B becomes A, CR, LF, B. An LF at index 0
			// is left unpaired.
			for(int i=0;i<data.Length;i++)
			{
				if(i>0 && data[i]=='\n' && !(data[i-1]=='\r'))
					normalized.OI('\r');
				normalized.OI(data[i]);
				if(data[i]=='\r' && (i==data.Length-1 || !(data[i+1]=='\n')))
					normalized.OI('\n');
			}
			UsN.PB(lines,normalized.F());
			for(int i=0;i<lines.Count;i++)
			{
				UFF line=(UFF)lines[i];
				if(line.N("BEGIN"))
					buffer.F("<"+line.g()+">\r\n");
				else
					if(line.N("END"))
					buffer.F("</"+line.g()+">\r\n");
				else
				{
					// We need to account for properties that have parameters.
					// Property parameters are an included part of the value split
					// by ';'. This means we have to handle the case where we have
					// something like PHOTO;ENCODING=b:MIICajCCAdOgAwIBAgICBEUw...
					XXM tokens=new XXM(line.b(),";");
					// The first semicolon token is the tag name; for example, PHOTO;ENCODING=b
					// with value xyz becomes <PHOTO ENCODING="b">xyz</PHOTO>.
					string tag=tokens.N();
					string attributes="";
					while(tokens.i())
					{
						string token=tokens.N();
						string[] parts=XUq.y(token,"=",false,false);
						// Only a token that splits on = into exactly two parts is quoted and
						// escaped. Other tokens are copied into the tag as they are.
						if(parts.Length==2)
						{
							token=parts[0]+"=\""+EscapeXml(parts[1].Replace("\r\n ",""))+"\"";
						}
						attributes+=" "+token;
					}
					buffer.F("<"+tag+attributes+">");
					// Folded continuations, CRLF followed by a space, are removed before escaping,
					// so wrapped values become one line.
					buffer.F(EscapeXml(line.g().Replace("\r\n ","")));
					buffer.F("</"+tag+">\r\n");
				}
			}
			return buffer.o();
		}

		private static string ReadRawValue(UoK xml)
		{
			return ReadRawValue(xml,null);
		}

		/// <summary>
		/// Rebuilds a property with its parameters in vCard form. With a path, a missing element
		/// returns an empty string; without one, the current element is read.
		/// </summary>
		private static string ReadRawValue(UoK xml,string path)
		{
			if(path!=null)
				if(!xml.La(path))
					return "";
			string result="";
			// For attributes ENCODING=b and TYPE=JPEG and text abc, the loop yields
			// ;ENCODING=b;TYPE=JPEG: and the result is ;ENCODING=b;TYPE=JPEG:abc. With no
			// attributes, only abc is returned.
			for(int i=0;i<xml.bg();i++)
			{
				result+=i==0 ? ";" : "";
				result+=xml.p(i)+"="+xml.z(i);
				result+=i==xml.bg()-1 ? ":" : ";";
			}
			return result+xml.bZ();
		}

		/// <summary>
		/// Replaces the five XML-special characters with entities; for example a&lt;b&amp;c becomes
		/// a&amp;lt;b&amp;amp;c.
		/// </summary>
		private static string EscapeXml(string text)
		{
			XXq result=new XXq();
			char c;
			for(int i=0;i<text.Length;i++)
			{
				c=text[i];
				switch(c)
				{
                    case '<':
                        result.OI("&lt;");
                        break;
                    case '>':
                        result.OI("&gt;");
                        break;
                    case '\'':
                        result.OI("&apos;");
                        break;
                    case '"':
                        result.OI("&quot;");
                        break;
                    case '&':
                        result.OI("&amp;");
                        break;
                    default:
                        result.OI(c);
                        break;
				}
			}
			return result.F();
		}

		/// <summary>
		/// Splits on LF into a new list. The text after the last LF is always added, so an empty
		/// string gives one empty entry and a trailing LF gives an empty last entry.
		/// </summary>
		private static XXw SplitLines(string text)
		{
			XXw lines=new XXw();
			int end=-1;
			int start=0;
			while((end=text.IndexOf("\n",start,StringComparison.Ordinal))!=-1)
			{
				string line=XUq.z(text,start,end);
				lines.Add(line);
				start=end+1;
			}
			// The final piece is added even when no LF was found, so a single-line value yields a
			// one-element list.
			lines.Add(XUq.Ai(text,start));
			return lines;
		}
		#endregion
       
	}
}
