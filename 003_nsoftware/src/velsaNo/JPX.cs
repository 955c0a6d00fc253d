/*
 * Holds the settings of one SAML party built on za: two JNf service lists, a JPz entry, a JPG
 * record, two metadata objects with flags, certificate and key lists, a memory certificate storage
 * and a pooled shared resource. The nested VP factory creates JPX instances for an owner and data.
 * f(...) appends services and sets the ggq flag, which JPz changes also set through the handler
 * registered in the constructor. R(int,int) turns a service choice into a position among services
 * of one kind, and L(string) finds key material by name. xC releases the metadata first, then the
 * owned objects and the shared resource, then calls the base.
 */
using System;
using SBBaseClasses;
using SBCustomCertStorage;
using SBMessages;
using SBSAMLAuthorityQuery;
using SBSAMLCommon;
using SBSAMLIdentityProvider;
using SBSAMLMain;
using SBSAMLMetadata;
using SBSAMLServiceProvider;
using SBSAMLSettings;
using SBSAMLStrings;
using SBSharedResource;
using SBX509;
using SBXMLCertificateValidation;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	public class JPX : za
	{
		/// <summary>
		/// Factory for JPX; the single static instance U is what xT returns.
		/// </summary>
		public class VP : za.se
		{
			internal static readonly JPX.VP U;

			public VP()
			{
			}

			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type xH()
			{
				System.Type result = typeof(JPX);
				return result;
			}

			static VP()
			{
				U = new JPX.VP();
			}

			/// <summary>
			/// Creates a JPX for the given owner and data through the public constructor.
			/// </summary>
			public override object p(object owner, object data)
			{
				object result = new JPX(owner, data);
				return result;
			}
		}

		/// <summary>
		/// Service list searched by R(int,int) and extended by f(...); ggk is a second list of the
		/// same type.
		/// </summary>
		protected JNf ggj;

		protected JNf ggk;

		/// <summary>
		/// Entry whose change handler, R(object), was registered in the constructor and sets ggq.
		/// </summary>
		protected JPz ggl;

		protected JPG ggm;

		/// <summary>
		/// Metadata objects released by R() and I() respectively, each with its handler; ggp and
		/// ggq are the flags those methods clear.
		/// </summary>
		protected SBXMLSAMLMetadata.TElSAMLMetadata ggn;

		protected SBXMLSAMLMetadata.TElSAMLMetadata ggo;

		protected bool ggp;

		protected bool ggq;

		/// <summary>
		/// Owned certificate list; ggs is either the same object or null, as set by P(JJN), and n()
		/// returns ggs.
		/// </summary>
		protected JJN ggr;

		protected JJN ggs;

		/// <summary>
		/// Owned key list; ggu aliases it or is null, following the same rule as ggs through e(TM).
		/// </summary>
		protected TM ggt;

		protected TM ggu;

		protected SBCustomCertStorage.TElMemoryCertStorage ggv;

		protected JJN ggw;

		protected SBSharedResource.TElSharedResource ggx;

		/// <summary>
		/// Passes the metadata's handler and then the metadata itself to aT.j, storing the results
		/// back into locals and ggn, and clears ggp even when no metadata exists.
		/// </summary>
		protected void R()
		{
			if (ggn != null)
			{
				SBXMLSAMLCore.TElSAMLSecurityHandler handler = ggn.Handler;
				object item;
				if (handler != null)
				{
					item = handler;
					aT.j(ref item);
					handler = (SBXMLSAMLCore.TElSAMLSecurityHandler)item;
				}
				item = ggn;
				aT.j(ref item);
				ggn = (SBXMLSAMLMetadata.TElSAMLMetadata)item;
			}
			ggp = false;
		}

		protected void I()
		{
			if (ggo != null)
			{
				SBXMLSAMLCore.TElSAMLSecurityHandler handler = ggo.Handler;
				object item;
				if (handler != null)
				{
					item = handler;
					aT.j(ref item);
					handler = (SBXMLSAMLCore.TElSAMLSecurityHandler)item;
				}
				item = ggo;
				aT.j(ref item);
				ggo = (SBXMLSAMLMetadata.TElSAMLMetadata)item;
			}
			ggq = false;
		}

		/// <summary>
		/// Registered with ggl in the constructor, so any change reported by that entry marks ggq.
		/// </summary>
		protected void R(object sender)
		{
			ggq = true;
		}

		/// <summary>
		/// Returns how many services of serviceKind come before the chosen one, or -1 when none of
		/// that kind exist. A negative serviceIndex picks the best entry of the kind, and an index
		/// of at least the list count passes an error code and message to aT.Ed. Example: kinds
		/// [1,2,1,1] with priorities [5,0,9,9], kind 1, index -1: index 2 wins, since 9 beats 5 and
		/// index 3 only ties, and one kind-1 entry precedes it, so the result is 1.
		/// </summary>
		protected int R(int serviceKind, int serviceIndex)
		{
			int result;
			if (serviceIndex >= ggj.get_Count())
			{
				aT.Ed(30408716, "IdP service index is out of bounds");
			}
			int selected = -1;
			int bestPriority, last, index;
			if (serviceIndex < 0)
			{
				bestPriority = -1;
				last = ggj.get_Count() - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						// The first matching entry is always taken; a later one replaces it only
						// with a strictly higher priority, so ties keep the earlier entry.
						if (ggj.kg(index).ug() == serviceKind ? selected >= 0 ? ggj.kg(index).uH() > bestPriority : true : false)
						{
							selected = index;
							bestPriority = ggj.kg(index).uH();
						}
						index++;
					}
					while (index != last);
				}
			}
			else if (!(ggj.kg(serviceIndex).ug() == serviceKind))
			{
				aT.Ed(30408716, "The selected service is not a valid IdP service");
			}
			else
			{
				selected = serviceIndex;
			}
			if (selected < 0)
			{
				result = -1;
				return result;
			}
			// Walks backwards from just before the selected position, counting only entries of the
			// same kind, so entries of other kinds do not shift the result.
			int count = 0;
			selected--;
			while (true)
			{
				if (selected < 0)
				{
					break;
				}
				if (ggj.kg(selected).ug() == serviceKind)
				{
					count++;
				}
				selected--;
			}
			result = count;
			return result;
		}

		/// <summary>
		/// Maps each listed processing result to a code from 1 to 6; every other result, including
		/// success, gives 0.
		/// </summary>
		protected int Y(SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult)
		{
			int result;
			if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpInvalidMessageFormat)
			{
				result = 1;
			}
			else if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpMessageValidationFailed)
			{
				result = 2;
			}
			else if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpMessageHandlingError)
			{
				result = 3;
			}
			else if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpPrematureSession)
			{
				result = 4;
			}
			else if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpVulnerabilityDetected)
			{
				result = 5;
			}
			else if (processingResult == SBXMLSAMLCommon.TSBSAMLRequestProcessingResult.srpSessionCallbackError)
			{
				result = 6;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Looks up key material for a CRLF-separated list of names split by aT.d; a null or empty
		/// list returns null at once. The TM list is searched first, entry by entry, and for each
		/// entry every name is tried. An entry matches when aT.EW finds its name equal to the given
		/// name or the given name is "*", and its L holds TElPublicKeyMaterial. Only then are
		/// certificates in ggr tried by c() name, skipping those without KeyMaterial. Example:
		/// names "k2\r\n*" with keys [k1, k2] returns k1, because the "*" name matches the first
		/// entry before k2 is reached.
		/// </summary>
		protected SBPublicKeyCrypto.TElPublicKeyMaterial L(string keyNames)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial result = null;
			string text = keyNames;
			int textLength;
			if (keyNames != null)
			{
				textLength = text.Length;
			}
			else
			{
				textLength = 0;
			}
			if (textLength == 0)
			{
				return result;
			}
			string[] names = aT.d(keyNames, "\r\n", true);
			int last = ggt.get_Count() - 1;
			int index = 0;
			int lastName, nameIndex;
			if (index <= last)
			{
				last++;
				do
				{
					string[] nameList = names;
					int nameCount;
					if (names != null)
					{
						nameCount = nameList.Length;
					}
					else
					{
						nameCount = 0;
					}
					lastName = nameCount - 1;
					nameIndex = 0;
					if (nameIndex <= lastName)
					{
						lastName++;
						do
						{
							if (!(!aT.EW(ggt.q(index).b(), names[nameIndex]) ? aT.EW(names[nameIndex], "*") : true) ? false : ggt.q(index).L is SBPublicKeyCrypto.TElPublicKeyMaterial)
							{
								result = ggt.q(index).L as SBPublicKeyCrypto.TElPublicKeyMaterial;
								return result;
							}
							nameIndex++;
						}
						while (nameIndex != lastName);
					}
					index++;
				}
				while (index != last);
			}
			// Second pass over certificates; "*" is not treated specially here, so only exact
			// aT.EW matches on c() count.
			last = ggr.get_Count() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string[] nameList = names;
					int nameCount;
					if (names != null)
					{
						nameCount = nameList.Length;
					}
					else
					{
						nameCount = 0;
					}
					lastName = nameCount - 1;
					nameIndex = 0;
					if (nameIndex <= lastName)
					{
						lastName++;
						do
						{
							if (!aT.EW(ggr.Y(index).c(), names[nameIndex]) ? false : !(ggr.Y(index).sT().KeyMaterial == null))
							{
								result = ggr.Y(index).sT().KeyMaterial;
								return result;
							}
							nameIndex++;
						}
						while (nameIndex != lastName);
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Creates every owned object, aliases ggs to ggr and ggu to ggt, and registers R(object)
		/// on ggl. The shared resource taken from the global pool here is handed back in xC.
		/// </summary>
		public JPX(object owner, object data) : base(owner, data)
		{
			ggj = new JNf();
			ggk = new JNf();
			ggl = new JPz();
			ggl.OL(new JPa(R));
			ggm = new JPG();
			ggr = new JJN();
			ggs = ggr;
			ggt = new TM();
			ggu = ggt;
			ggw = new JJN();
			ggv = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			ggn = null;
			ggo = null;
			ggp = false;
			ggq = false;
			ggx = SBSharedResource.__Global.SharedResourcePool().Acquire();
		}

		/// <summary>
		/// Metadata goes first through R() and I(), then each owned object is passed to aT.j, the
		/// shared resource is returned to the pool, and the base cleanup runs last.
		/// </summary>
		public override void xC()
		{
			JPX self = this;
			self.R();
			self.I();
			object item = ggm;
			aT.j(ref item);
			ggm = (JPG)item;
			item = ggl;
			aT.j(ref item);
			ggl = (JPz)item;
			item = ggk;
			aT.j(ref item);
			ggk = (JNf)item;
			item = ggj;
			aT.j(ref item);
			ggj = (JNf)item;
			item = ggr;
			aT.j(ref item);
			ggr = (JJN)item;
			item = ggt;
			aT.j(ref item);
			ggt = (TM)item;
			item = ggw;
			aT.j(ref item);
			ggw = (JJN)item;
			item = ggv;
			aT.j(ref item);
			ggv = (SBCustomCertStorage.TElMemoryCertStorage)item;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref ggx);
			base.xC();
		}

		public JNf P()
		{
			return ggj;
		}

		public JNf L()
		{
			return ggk;
		}

		public JPz o()
		{
			return ggl;
		}

		public JPG e()
		{
			return ggm;
		}

		public JJN n()
		{
			return ggs;
		}

		/// <summary>
		/// An identical reference is ignored. When zq.ka(value) holds, its contents go into the
		/// owned ggr through Ep and ggs points at ggr again; otherwise ggr is emptied and ggs
		/// becomes null. The caller's list object is never stored.
		/// </summary>
		public void P(JJN value)
		{
			if ((object)value != (object)ggs)
			{
				if (zq.ka(value))
				{
					ggr.Ep(value);
					ggs = ggr;
				}
				else
				{
					ggr.Clear();
					ggs = null;
				}
			}
		}

		public TM s()
		{
			return ggu;
		}

		/// <summary>
		/// Same rule as P(JJN), applied to the key list ggt and its alias ggu.
		/// </summary>
		public void e(TM value)
		{
			if ((object)value != (object)ggu)
			{
				if (zq.ka(value))
				{
					ggt.Ep(value);
					ggu = ggt;
				}
				else
				{
					ggt.Clear();
					ggu = null;
				}
			}
		}

		public JJN c()
		{
			return ggw;
		}

		/// <summary>
		/// Builds a JNJ without an endpoint, so all five values land in its local fields, appends
		/// it to ggj and marks ggq.
		/// </summary>
		public void f(int kind, int binding, string location, int priority, int index)
		{
			JNJ service = new JNJ();
			service.w(kind);
			service.G(binding);
			service.R(location);
			service.a(index);
			service.X(priority);
			ggj.Add(service);
			ggq = true;
		}

		public virtual void f()
		{
		}

		/// <summary>
		/// Every JPX reports the shared VP.U factory.
		/// </summary>
		public override aN.sd xT()
		{
			aN.sd result = JPX.VP.U;
			return result;
		}
	}
}
