/*
 * Signs and verifies XML with an added XAdES processor by overriding dGt hooks. Callback hooks
 * forward formatting, external signing and timestamp requests to the dCe handler stored by gp. gz
 * and gg attach XAdES signer and verifier objects after the base prepares them, and q turns
 * element creation into counter-signing when a parent entity or "XAdES.CounterSignature" is given.
 * Timestamp and Upgrade share one sequence: open the input, find the signature by ID, check that
 * it is XAdES, apply the change, then close and reset epq to epp.
 */
using System;
namespace sbx240K
{
/// <summary>
///  
///XAdESSigner enables the user to sign XML data using digital signatures, conforming
///to the Xml Advanced Electronic Signatures (XAdES) standard.
/// </summary>
[an("XAdESSigner", 1795, "")]
public class dCs : dGt
{
	#region Private and protected methods

	/// <summary>
	/// Level 2 is the default. The constructor and ve both apply it, so a new or reset component
	/// starts at the same level.
	/// </summary>
	private void SetDefaultLevel() {
	   ((dGC) epp).x = 2;
	}

	#endregion //Private and protected methods

	#region Protected methods

	protected override void q(string[] text, int textType, int level, string indent) {
	   if ( emh != null )
				(emh as dCe).FireFormatText(text, textType, level, indent);
	}

	protected override void n(string[] startText, string[] endText, int level, string path, bool hasChildren) {
	   if ( emh != null )
				(emh as dCe).FireFormatElement(startText, endText, level, path, hasChildren);
	}

	protected override void p(string operationId, string algorithm, string parameters, string data, string[] result) {
	   if ( emh != null )
				(emh as dCe).FireExternalSign(operationId, algorithm, parameters, data, result);
	}

	protected override void o(string server, string request, string[] response, bool[] handled) {
	   if ( emh != null )
				(emh as dCe).FireTimestampRequest(server, request, response, handled);
	}

	/// <summary>
	/// fpm is cleared on every call, but emh only changes when the handler is a dCe. Any other
	/// object leaves the previous handler in place.
	/// </summary>
	protected override void gp(object handler) {
	   fpm = null;
	   if ( handler is dCe )
				emh = (dCe) handler;
	}

	/// <summary>
	/// When vJ.s accepts the level, the base signer is returned without a XAdES processor, and a
	/// level that neither vJ.s nor vJ.h accepts goes to Qe.y. Otherwise a new XAdES signer is
	/// configured from settings.pr() and passed to J under the name
	/// "XAdESSigner.AfterPrepareSigner.XAdESSigner", because the constructor sets emi.
	/// </summary>
	protected override SBXMLSig.TElXMLSigner gz() {
	   SBXMLSig.TElXMLSigner signer = base.gz();
	   dGs settings = (dGs) epp;
	   if ( !vJ.s(settings.x) && !vJ.h(settings.x) ) Qe.y(1048578, "Invalid XAdES level");
	   if ( vJ.s(settings.x) ) return signer;
	   P(true);
	   ((vn) this).h();
	   signer.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component) null);
	   s(signer.XAdESProcessor, settings.pr());
	   J(0, emi + ".AfterPrepareSigner.XAdESSigner", (object) signer.XAdESProcessor);
	   return signer;
	}

	protected override void gg(SBXMLSig.TElXMLVerifier verifier) {
	   base.gg(verifier);
	   verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component) null);
	   X(verifier.XAdESProcessor);
	   J(0, emi + ".AfterPrepareVerifier.XAdESVerifier", (object) verifier.XAdESProcessor);
	}

	/// <summary>
	/// Has three routes. A parent entity ID in pH() selects the signature directly, and it may not
	/// be combined with an element path in O(). When epd is "XAdES.CounterSignature", the target
	/// comes from the node set that O() selects, or from the default set when O() is empty. Every
	/// other case falls back to the base.
	/// </summary>
	protected override SBXMLCore.TElXMLDOMElement q(SBXMLCore.TElXMLDOMDocument document, string name, dsB context) {
	   SBXMLCore.TElXMLDOMElement result = null;
	   dGs settings = (dGs) epp;
	   SBXMLSig.TElXMLVerifier verifier;
	   SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
	   if ( !Qe.W(settings.pH()) ) {
	      if ( !Qe.W(settings.O()) ) Qe.y(1048578, "Either parent entity or XML element should be specified, but not both");
	      int index = epm.vn(settings.pH());
	      // A negative index goes to vJ.k first. The bounds check below also rejects an index
	      // beyond fph, which is read with the same index as epm.
	      if ( index < 0 ) vJ.k();
	      if ( index < 0 || index >= fph.Count ) Qe.X("Failed to load signature data");
	      verifier = fph[index] as SBXMLSig.TElXMLVerifier;
	      xadesVerifier = verifier.XAdESProcessor;
	      result = AddCounterSignature(settings, verifier, xadesVerifier);
	   } else if ( SBStrUtils.__Global.StringEquals(epd, "XAdES.CounterSignature", true) ) {
	      SBXMLCore.TElXMLNodeSet nodes = null;
	      object temp;
	      try {
	         if ( Qe.W(settings.O()) ) nodes = dsK.gw(elw); else nodes = dsK.N(elw, settings.O(), emb);
	         if ( zs.dB(nodes) ) {
	            int nodeCount = nodes.Count;
	            for (int nodeIndex = 0; nodeIndex < nodeCount; nodeIndex++) {
	               SBXMLCore.TElXMLDOMNode node = nodes[nodeIndex];
	               // Only element nodes count. Every path breaks out once an element is handled,
	               // so only the first element node is ever counter-signed.
	               if ( !(node is SBXMLCore.TElXMLDOMElement) ) continue;
	               int verifierCount = fph.Count;
	               for (int verifierIndex = 0; verifierIndex < verifierCount; verifierIndex++) {
	                  verifier = fph[verifierIndex] as SBXMLSig.TElXMLVerifier;
	                  xadesVerifier = verifier.XAdESProcessor;
	                  if ( (object) verifier.Signature.XMLElement == (object) node ) {
	                     result = AddCounterSignature(settings, verifier, xadesVerifier);
	                     break;
	                  }
	               }
	               if ( zs.dB(result) ) break;
	               // No loaded verifier owns this node, so a temporary verifier is loaded from it.
	               // Load errors are reported through zs.u.
	               verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component) null);
	               xadesVerifier = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component) null);
	               try {
	                  try {
	                     verifier.XAdESProcessor = xadesVerifier;
	                     verifier.Load(node as SBXMLCore.TElXMLDOMElement);
	                  }
	                  catch (Exception ex)
					  {
	                     zs.u(ex, "Failed to load signature data");
	                  }
	                  result = AddCounterSignature(settings, verifier, xadesVerifier);
	                  break;
	               } finally {
	                  // The temporary verifier and its processor go to Qe.G here, whether or not
	                  // loading or counter-signing failed.
	                  temp = verifier;
	                  Qe.G(ref temp);
	                  verifier = (SBXMLSig.TElXMLVerifier) temp;
	                  temp = xadesVerifier;
	                  Qe.G(ref temp);
	                  xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier) temp;
	               }
	            }
	         }
	      } finally {
	         temp = nodes;
	         Qe.G(ref temp);
	         nodes = (SBXMLCore.TElXMLNodeSet) temp;
	      }
	   } else result = base.q(document, name, context);
	   return result;
	}

	protected override void pC() {
	   base.pC();
	   u(this.t);
	}

	protected override void pY() {
	   base.pY();
	   s(this.t);
	   BD(this.t, this.t.XAdESProcessor);
	}

	protected override void pv() {
	   base.pv();
	   I(this.t);
	}

	/// <summary>
	/// The processor is detached from t before it goes to Qe.G, so t no longer refers to it when
	/// base.pg runs.
	/// </summary>
	protected override void pg() {
	   ((vn) this).W();
	   if ( zs.dB(this.t) && zs.dB(this.t.XAdESProcessor) ) {
	      SBXMLAdESIntf.TElXAdESProcessor processor = this.t.XAdESProcessor;
	      this.t.XAdESProcessor = null;
	      object temp = processor;
	      Qe.G(ref temp);
	      processor = (SBXMLAdESIntf.TElXAdESProcessor) temp;
	   }
	   base.pg();
	}

	protected override void ve() {
	   base.ve();
	   SetDefaultLevel();
	}
	#endregion

   #region Public methods

   public dGs pD() {
	   return (dGs) epp;
	}

   #region Constructors and destructors

   public dCs(object owner, object context) : base(owner, context)
   {
     emi = "XAdESSigner";
     SetDefaultLevel();
   }

	public override void vo() 
	{
		base.vo();
	}

	#endregion

	#region Methods

   /// <summary>
   ///  
   ///Call this method to open an input XML/XAdES file.
   /// </summary>
	[aJ("Open")]
	public void pK() {
	   ((dGu) this).s();
	}

   /// <summary>
   ///  
   ///Call this method to close the input file.
   /// </summary>
   ///
   /// <param name="save"> (boolean): True value indicates the file is to be saved after closed while False value means the file isn't to be saved.</param>
	[aJ("Close")]
	public void gD(bool save)
	{
		W(save);
	}

   /// <summary>
   ///  
   ///This method is used for creating the new signature timestamps.
   /// </summary>
   ///
   /// <param name="signatureId"> (string): Specifies the index or ID of the signature to be timestamped.</param>
   /// <param name="timestampType"> (int): Specifies the kind of timestamp to be created.</param>
	[aJ("Timestamp")]
	public void b(string signatureId, int timestampType) {
	   if ( Qe.W(eoy) ) Qe.y(1048578, "No timestamp server specified");
	   emo = Qe.u();
	   try {
	      // elv starts false and is passed to W as the save flag in the finally block, so the
	      // input is saved only if elv became true during the operation.
	      elv = false;
	      ((dGu) this).s();
	      try {
	         int index = epm.vn(vJ.J(signatureId));
	         if ( index < 0 ) vJ.h();
	         if ( index < 0 || index >= fph.Count ) Qe.X("Failed to load signature data");
	         // epq holds the chosen signature's settings while the operation runs, and the finally
	         // block sets it back to epp even when a step fails.
	         epq = epm.vo(index);
	         dGs settings = ((dGG) epm).A(index);
	         SBXMLSig.TElXMLVerifier verifier = fph[index] as SBXMLSig.TElXMLVerifier;
	         SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
	         if ( !zs.dB(xadesVerifier) ) Qe.X("Unsupported signature type");
	         if ( !vJ.h(settings.x) ) Qe.y(1048579, "The signature is not a XAdES signature");
	         // Timestamp types 7 and 16 call d(verifier, false) before the timestamp is added, and
	         // other types skip that call.
	         if ( timestampType == 7 || timestampType == 16 ) d(verifier, false);
	         X(xadesVerifier);
	         X(xadesVerifier, (vr) settings, timestampType);
	         if ( elx > 1 ) X(index);
	      } finally {
	         W(elv);
	         epq = epp;
	      }
	   }
	   catch (Qr)
	   {
		   // Qr exceptions pass through unchanged, while any other exception goes to zs.u with
		   // "Operation failed".
		   throw;
	   }
	   catch (Exception ex) {
	      zs.u(ex, "Operation failed");
	   }
   }

   /// <summary>
   ///  
   ///Updates properties of the specified signature to a new XAdES level specified in the Level parameter.
   /// </summary>
   ///
   /// <param name="signatureId"> (string): ID or index of signature to upgrade.</param>
   /// <param name="level"> (int): The target level in the low byte, together with the operation flags.</param>
	[aJ("Upgrade")]
	public void P(string signatureId, int level) {
	   emo = Qe.u();
	   try {
	      elv = false;
	      ((dGu) this).s();
	      try {
	         int index = epm.vn(vJ.J(signatureId));
	         if ( index < 0 ) vJ.h();
	         if ( index < 0 || index >= fph.Count ) Qe.X("Failed to load signature data");
	         epq = epm.vo(index);
	         dGs settings = ((dGG) epm).A(index);
	         SBXMLSig.TElXMLVerifier verifier = fph[index] as SBXMLSig.TElXMLVerifier;
	         SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
	         if ( !zs.dB(xadesVerifier) ) Qe.X("Unsupported signature type");
	         if ( !vJ.h(settings.x) ) Qe.y(1048579, "The signature is not a XAdES signature");
	         // Only the low byte selects the target level. With level 0x0105 the target is 5, but
	         // t still receives the full 0x0105.
	         int targetLevel = level & 255;
	         if ( vJ.A(targetLevel) ) d(verifier, false);
	         X(xadesVerifier);
	         ((vn) this).h();
	         // Pairs with the h() call above: W runs in the finally block even if t throws.
	         try {
	            t(xadesVerifier, (vr) settings, level);
	         } finally {
	            ((vn) this).W();
	         }
	         if ( elx > 1 ) X(index);
	      } finally {
	         W(elv);
	         epq = epp;
	      }
	   }
	   catch (Qr)
	   {
		   throw;
	   }
	   catch (Exception ex) {
	      zs.u(ex, "Operation failed");
	   }
	}

	public override QH.Xe vl() 
	{
		return dCs.ie.h;
	}

	/// <summary>
	/// Adds a counter-signature container to the target's XAdES data. Only when ekv is empty and
	/// the signer has no references yet does it also add one reference to the target's
	/// SignatureValue element.
	/// </summary>
	private SBXMLCore.TElXMLDOMElement AddCounterSignature(dGs settings, SBXMLSig.TElXMLVerifier verifier, SBXMLAdESIntf.TElXAdESVerifier xadesVerifier) 
	{
		if ( !zs.dB(xadesVerifier) || !xadesVerifier.IsEnabled ) Qe.y(1048579, "The signature is not a XAdES signature");
		SBXMLCore.TElXMLDOMElement container = xadesVerifier.AddCounterSignatureContainer(null);
		if ( ekv.get_Count() == 0 && this.t.References.Count == 0) 
		{
			string id = dsK.y(verifier.Signature.SignatureValue.XMLElement, this.Y, fpg);
			// The SignatureValue element has no ID yet. The ID from settings.R() is used once and
			// then cleared so later calls cannot reuse it; otherwise a random
			// "SignatureValue-<number>" ID is built.
			if ( string.IsNullOrEmpty(id) ) 
			{
				if ( !Qe.W(settings.R()) )
				{
					id = settings.R(); 
					settings.R("");
				}
	  	        else
  	                id = "SignatureValue-" + Qe.WW((long) SBRandom.__Global.SBRndGenerate(2147483647u)); 
  	                
				dsK.B(verifier.Signature.SignatureValue.XMLElement, id, this.Y, fpg);
			}
			
			// The reference names the element both by URI ("#" plus the ID) and by node.
			SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
			this.t.References.Add(reference);
			reference.URI = "#" + id;
			reference.URINode = verifier.Signature.SignatureValue.XMLElement;
		}
		return container;
	}

		/// <summary>
		/// Factory whose vf reports typeof(dCs) and whose w creates a new dCs. h is a shared
		/// instance that vl returns.
		/// </summary>
		public class ie : dGt.NC {
			internal static readonly dCs.ie h = new dCs.ie();

			public ie() : base() {}

			public override Type vf() {
				return typeof(dCs);
			}

			public override object w(object owner, object context) {
				return new dCs(owner, context);
			}
		}
	#endregion

   #endregion Public methods
}
}
