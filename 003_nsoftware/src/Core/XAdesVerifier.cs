/*
 * XAdesVerifier extends XmlVerifier by giving each underlying TElXMLVerifier a XAdES processor
 * during preparation, after the base preparation has run. It then raises an intercept labelled
 * with the component label plus ".AfterPrepareVerifier.XAdESVerifier", passing the processor so a
 * handler can adjust it. Events go to Listener instead of EventSink. A nested descriptor singleton
 * creates instances.
 */
using System;
namespace Core {
[TypeInfoAttribute("XAdESVerifier",1797,"")]
public class XAdesVerifier : XmlVerifier {
	/// <summary>
	/// XmlVerifier's constructor calls this override before this class's constructor body runs.
	/// Clearing EventSink leaves Listener as the only event route; it is set only when the owner is
	/// a VerifierOwner that implements ISignatureValidationEvents2.
	/// </summary>
	protected internal override void AttachOwner(object owner) {
		EventSink = null;
		if (owner is VerifierOwner) {
			Listener = (object) (VerifierOwner) owner as ISignatureValidationEvents2;
		}
	}
	protected internal override void PrepareVerifier(SBXMLSig.TElXMLVerifier AVerifier) {
		XAdesVerifier self = this;
		base.PrepareVerifier(AVerifier);
		// The processor is created after base preparation and before setup, so the setup and
		// intercept both receive the instance now attached to AVerifier.
		AVerifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((SBBaseClasses.Component) null);
		self.SetupXAdESVerifier(AVerifier.XAdESProcessor);
		self.RaiseIntercept(0,Label + ".AfterPrepareVerifier.XAdESVerifier",AVerifier.XAdESProcessor);
	}
	public XAdesVerifier(object owner,object context) : base(owner,context) {
		Label = "XAdESVerifier";
	}
	public override void DisposeManaged() {
		base.DisposeManaged();
	}
	public override ComponentBase.ValueConverter GetConverter() {
		return XAdesVerifier.XAdesDescriptor.Instance102;
	}
	public class XAdesDescriptor : XmlVerifier.XmlVerifierDescriptor {
		public static readonly XAdesVerifier.XAdesDescriptor Instance102;
		protected internal XAdesDescriptor() {}
		static XAdesDescriptor() {
			XAdesVerifier.XAdesDescriptor.Instance102 = new XAdesVerifier.XAdesDescriptor();
		}
		public override System.Type GetComponentType() {
			return typeof (XAdesVerifier);
		}
		public override object CreateComponent(object owner,object context) {
			return new XAdesVerifier(owner,context);
		}
	}
}
}
