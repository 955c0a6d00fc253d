#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBConstants;
using SBTypes;


using SBBufferUtils;





using SBEncoding;






using Pdf;


using SBPDFUtils;


using SBPublicKeyCrypto;
using SBRandom;

using SBSocket;



using SBRSA;

using SBStrUtils;
using SBStringList;
using SBTSPClient;
using SBUtils;





using SBPDFCore;




using SBMIME;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;

using SBMessages;




using SBPKCS10;
using SBPKCS12;



namespace Pdf
{
	public class TElPDFURProperties : SBBaseClasses.TSBDisposableBase {
		protected internal SBStringList.TElStringList FAnnotationRights;
		protected internal SBStringList.TElStringList FDocumentRights;
		protected internal SBStringList.TElStringList FEmbeddedFileRights;
		protected internal SBStringList.TElStringList FFormExRights;
		protected internal SBStringList.TElStringList FFormRights;
		protected internal string FMessage;
		protected internal bool Flag;
		protected internal SBStringList.TElStringList FSignatureRights;
		protected internal SBStringList.TElStringList GetAnnotationRights() {
			if (FAnnotationRights == null) {
				FAnnotationRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FAnnotationRights;
			return a;
		}
		
		protected internal SBStringList.TElStringList GetDocumentRights() {
			if (FDocumentRights == null) {
				FDocumentRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FDocumentRights;
			return a;
		}
		
		protected internal SBStringList.TElStringList GetEmbeddedFileRights() {
			if (FEmbeddedFileRights == null) {
				FEmbeddedFileRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FEmbeddedFileRights;
			return a;
		}
		
		protected internal SBStringList.TElStringList GetFormExRights() {
			if (FFormExRights == null) {
				FFormExRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FFormExRights;
			return a;
		}
		
		protected internal SBStringList.TElStringList GetFormRights() {
			if (FFormRights == null) {
				FFormRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FFormRights;
			return a;
		}
		
		protected internal SBStringList.TElStringList GetSignatureRights() {
			if (FSignatureRights == null) {
				FSignatureRights = new SBStringList.TElStringList();
			}
			SBStringList.TElStringList a = FSignatureRights;
			return a;
		}
		
		protected internal void SetAnnotationRights(SBStringList.TElStringList Value) {
			if (FAnnotationRights == null) {
				FAnnotationRights = new SBStringList.TElStringList();
			}
			FAnnotationRights.Assign(Value);
		}
		
		protected internal void SetDocumentRights(SBStringList.TElStringList Value) {
			if (FDocumentRights == null) {
				FDocumentRights = new SBStringList.TElStringList();
			}
			FDocumentRights.Assign(Value);
		}
		
		protected internal void SetEmbeddedFileRights(SBStringList.TElStringList Value) {
			if (FEmbeddedFileRights == null) {
				FEmbeddedFileRights = new SBStringList.TElStringList();
			}
			FEmbeddedFileRights.Assign(Value);
		}
		
		protected internal void SetFormExRights(SBStringList.TElStringList Value) {
			if (FFormExRights == null) {
				FFormExRights = new SBStringList.TElStringList();
			}
			FFormExRights.Assign(Value);
		}
		
		protected internal void SetFormRights(SBStringList.TElStringList Value) {
			if (FFormRights == null) {
				FFormRights = new SBStringList.TElStringList();
			}
			FFormRights.Assign(Value);
		}
		
		protected internal void SetSignatureRights(SBStringList.TElStringList Value) {
			if (FSignatureRights == null) {
				FSignatureRights = new SBStringList.TElStringList();
			}
			FSignatureRights.Assign(Value);
		}
		
		public TElPDFURProperties() : base() {
			FAnnotationRights = null;
			FDocumentRights = null;
			FEmbeddedFileRights = null;
			FFormExRights = null;
			FFormRights = null;
			FSignatureRights = null;
			FMessage = SBStrUtils.__Global.EmptyString;
			Flag = false;
		}
		
		public override void Destroy()  {
			object a;
			a = FDocumentRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FDocumentRights = (SBStringList.TElStringList)a;
			a = FFormRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FFormRights = (SBStringList.TElStringList)a;
			a = FFormExRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FFormExRights = (SBStringList.TElStringList)a;
			a = FAnnotationRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FAnnotationRights = (SBStringList.TElStringList)a;
			a = FSignatureRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FSignatureRights = (SBStringList.TElStringList)a;
			a = FEmbeddedFileRights;
			SBUtils.__Global.FreeAndNil(ref a);
			FEmbeddedFileRights = (SBStringList.TElStringList)a;
			SBUtils.__Global.ReleaseString(ref FMessage);
			base.Destroy();
		}

		public SBStringList.TElStringList AnnotationRights {
			get {
				return GetAnnotationRights();
			}
			set {
				SetAnnotationRights(value);
			}
		}

		public SBStringList.TElStringList DocumentRights {
			get {
				return GetDocumentRights();
			}
			set {
				SetDocumentRights(value);
			}
		}

		public SBStringList.TElStringList EmbeddedFileRights {
			get {
				return GetEmbeddedFileRights();
			}
			set {
				SetEmbeddedFileRights(value);
			}
		}

		public SBStringList.TElStringList FormExRights {
			get {
				return GetFormExRights();
			}
			set {
				SetFormExRights(value);
			}
		}

		public SBStringList.TElStringList FormRights {
			get {
				return GetFormRights();
			}
			set {
				SetFormRights(value);
			}
		}

		public string Message {
			get {
				return FMessage;
			}
			set {
				FMessage = value;
			}
		}

		public bool Enabled {
			get {
				return Flag;
			}
			set {
				Flag = value;
			}
		}

		public SBStringList.TElStringList SignatureRights {
			get {
				return GetSignatureRights();
			}
			set {
				SetSignatureRights(value);
			}
		}
	}
} // Pdf
