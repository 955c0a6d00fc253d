namespace ibe160C {
	// The RNIF service header (version 0: RNIF 1.1, version 1: RNIF 2.0): process, roles, services,
	// the action or signal, the message it replies to, and the attachments (IEq) named in it.
	// i() and K() of Ivv give the XML; the i()/K() declared here are header fields.
	internal sealed class IEO : Ivv {
		private TextValue domainAttribute = new TextValue();
		private TextValue receiverId = new TextValue();
		private TextValue senderId = new TextValue();
		private TextValue trackingId = new TextValue();
		private TextValue globalProcessCode = new TextValue();
		private TextValue fromPartnerClass = new TextValue();
		private TextValue toPartnerClass = new TextValue();
		private TextValue transactionCode = new TextValue();
		private TextValue transactionId = new TextValue();
		private TextValue actionMessage = new TextValue();
		private TextValue actionCode = new TextValue();
		private TextValue actionStandardName = new TextValue();
		private TextValue actionStandardVersion = new TextValue();
		private TextValue businessActivity = new TextValue();
		private TextValue signalMessage = new TextValue();
		private TextValue signalCode = new TextValue();
		private TextValue signalVersion = new TextValue();
		private TextValue fromRole = new TextValue();
		private TextValue fromService = new TextValue();
		private TextValue toRole = new TextValue();
		private TextValue toService = new TextValue();
		private TextValue replyMessage = new TextValue();
		private TextValue originalActionCode = new TextValue();
		private TextValue originalStandardName = new TextValue();
		private TextValue originalStandardVersion = new TextValue();
		private TextValue originalTrackingId = new TextValue();
		private TextValue pipBindingId = new TextValue();
		private TextValue pipCode = new TextValue();
		private TextValue pipInstanceId = new TextValue();
		private TextValue pipVersion = new TextValue();
		private TextValue partnerKnown = new TextValue();
		private TextValue partnerId = new TextValue();
		private TextValue partnerLocation = new TextValue();
		private TextValue partnerUrl = new TextValue();
		private int usageCode = 0;
		private bool includeProlog = true;
		private EngineArrayList attachments = new EngineArrayList();
		private EngineArrayList qos = new EngineArrayList();
		private IEg attachmentEntity;
		private int attachmentIndex;
		private string attachmentDirectory = "";

		public IEO(object owner) : base(owner, "Service") {
			F(actionMessage, true);
			F(signalMessage, false);
			F(replyMessage, false);
			F(partnerKnown, false);
			base.OQ();
		}

		protected internal override string QY() {
			TextValue xml = new TextValue();
			bool v2 = base.w() == 1;
			if (includeProlog) {
				xml.T("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				xml.T(v2 ? "<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n" : "<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
			}
			K(xml, "ServiceHeader", 0, true);
			K(xml, "ProcessControl", 1, true);
			if (v2) {
				S(xml, "pipCode", "GlobalProcessIndicatorCode", pipCode, 2);
				S(xml, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
				S(xml, "pipVersion", "VersionIdentifier", pipVersion, 2);
				if (partnerKnown.K("Yes")) {
					K(xml, "KnownInitiatingPartner", 2, true);
					K(xml, "PartnerIdentification", 3, true);
					TextValue duns = new TextValue();
					duns.H("DUNS");
					T(xml, "domain", "FreeFormText", domainAttribute.x(), duns, 4);
					P(xml, "GlobalBusinessIdentifier", partnerId, 4);
					if (partnerLocation.w() > 0) S(xml, "locationID", "Value", partnerLocation, 4);
					if (partnerUrl.w() > 0) P(xml, "URL", partnerUrl, 4);
					cf(xml, "PartnerIdentification", 3);
					cf(xml, "KnownInitiatingPartner", 2);
				}
				K(xml, "ActivityControl", 2, true);
				S(xml, "BusinessActivityIdentifier", "FreeFormText", businessActivity, 3);
				K(xml, "MessageControl", 3, true);
				S(xml, "fromRole", "GlobalPartnerRoleClassificationCode", fromRole, 4);
				S(xml, "fromService", "GlobalBusinessServiceCode", fromService, 4);
				if (replyMessage.K("Yes")) {
					K(xml, "inReplyTo", 4, true);
					P(xml, "ActionIdentity", originalActionCode, 5);
					P(xml, "MessageStandardName", originalStandardName, 5);
					P(xml, "VersionIdentifier", originalStandardVersion, 5);
					S(xml, "messageTrackingID", "InstanceIdentifier", originalTrackingId, 5);
					cf(xml, "inReplyTo", 4);
				}
				WriteManifest(xml, 4);
				S(xml, "toRole", "GlobalPartnerRoleClassificationCode", toRole, 4);
				S(xml, "toService", "GlobalBusinessServiceCode", toService, 4);
				if (signalMessage.K("Yes")) {
					K(xml, "SignalControl", 4, true);
					P(xml, "GlobalBusinessSignalCode", signalCode, 5);
					P(xml, "VersionIdentifier", signalVersion, 5);
					cf(xml, "SignalControl", 4);
				} else {
					K(xml, "ActionControl", 4, true);
					P(xml, "GlobalBusinessActionCode", actionCode, 5);
					P(xml, "MessageStandardName", actionStandardName, 5);
					P(xml, "VersionIdentifier", actionStandardVersion, 5);
					P(xml, "PartnerPIPBindingId", pipBindingId, 5);
					cf(xml, "ActionControl", 4);
				}
				cf(xml, "MessageControl", 3);
				cf(xml, "ActivityControl", 2);
			} else {
				K(xml, "ProcessIdentity", 2, true);
				P(xml, "GlobalProcessIndicatorCode", pipCode, 3);
				P(xml, "InstanceIdentifier", pipInstanceId, 3);
				P(xml, "VersionIdentifier", pipVersion, 3);
				P(xml, "GlobalProcessCode", globalProcessCode, 3);
				cf(xml, "ProcessIdentity", 2);
				K(xml, "ServiceRoute", 2, true);
				S(xml, "fromService", "GlobalBusinessServiceCode", fromService, 3);
				S(xml, "toService", "GlobalBusinessServiceCode", toService, 3);
				cf(xml, "ServiceRoute", 2);
				K(xml, "TransactionControl", 2, true);
				WriteRole1("fromRole", fromRole, senderId, fromPartnerClass, xml);
				WriteRole1("toRole", toRole, receiverId, toPartnerClass, xml);
				K(xml, "TransactionIdentity", 3, true);
				P(xml, "GlobalTransactionCode", transactionCode, 4);
				P(xml, "InstanceIdentifier", transactionId, 4);
				cf(xml, "TransactionIdentity", 3);
				if (signalMessage.K("Yes")) {
					K(xml, "SignalControl", 3, true);
					P(xml, "GlobalBusinessSignalCode", signalCode, 4);
					P(xml, "VersionIdentifier", signalVersion, 4);
					cf(xml, "SignalControl", 3);
				} else {
					K(xml, "ActionControl", 3, true);
					P(xml, "GlobalBusinessActionCode", actionCode, 4);
					P(xml, "MessageStandardName", actionStandardName, 4);
					P(xml, "VersionIdentifier", actionStandardVersion, 4);
					cf(xml, "ActionControl", 3);
				}
				S(xml, "messageTrackingID", "InstanceIdentifier", trackingId, 3);
				if (replyMessage.K("Yes")) {
					K(xml, "inReplyTo", 3, true);
					P(xml, "ActionIdentity", originalActionCode, 4);
					P(xml, "MessageStandardName", originalStandardName, 4);
					P(xml, "VersionIdentifier", originalStandardVersion, 4);
					S(xml, "messageTrackingID", "InstanceIdentifier", originalTrackingId, 4);
					cf(xml, "inReplyTo", 3);
				}
				q(xml, "GlobalUsageCode", usageCode == 1 ? "Production" : "Test", 3);
				cf(xml, "TransactionControl", 2);
			}
			cf(xml, "ProcessControl", 1);
			cf(xml, "ServiceHeader", 0);
			return xml.x();
		}

		private void WriteRole1(string element, TextValue role, TextValue partner, TextValue partnerClass, TextValue xml) {
			K(xml, element, 3, true);
			P(xml, "GlobalPartnerRoleClassificationCode", role, 4);
			P(xml, "GlobalBusinessIdentifier", partner, 4);
			P(xml, "GlobalPartnerClassificationCode", partnerClass, 4);
			cf(xml, element, 3);
		}

		private void WriteManifest(TextValue xml, int indent) {
			if (attachments.j() == 0) return;
			K(xml, "Manifest", indent, true);
			q(xml, "numberOfAttachments", attachments.j().ToString(), indent + 1);
			for (int a = 0; a < attachments.j(); a++) {
				IEq part = (IEq)attachments.q(a);
				K(xml, "Attachment", indent + 1, true);
				q(xml, "GlobalMimeTypeQualifierCode", part.C(), indent + 2);
				q(xml, "UniversalResourceIdentifier", part.v(), indent + 2);
				q(xml, "FreeFormText", part.A(), indent + 2);
				cf(xml, "Attachment", indent + 1);
			}
			cf(xml, "Manifest", indent);
		}

		protected internal override void QN() {
			string root = "/ServiceHeader/ProcessControl/";
			if (base.w() == 1) {
				cB(pipCode, root + "pipCode/GlobalProcessIndicatorCode", true);
				cB(pipInstanceId, root + "pipInstanceId/InstanceIdentifier", true);
				cB(pipVersion, root + "pipVersion/VersionIdentifier", true);
				string partner = root + "KnownInitiatingPartner/PartnerIdentification/";
				F(partnerKnown, QY(partner + "GlobalBusinessIdentifier"));
				cB(partnerId, partner + "GlobalBusinessIdentifier", false);
				cB(partnerLocation, partner + "locationID/Value", false);
				cB(partnerUrl, partner + "URL", false);
				string control = root + "ActivityControl/MessageControl/";
				cB(businessActivity, root + "ActivityControl/BusinessActivityIdentifier/FreeFormText", true);
				ReadRoute(control);
				ReadReply(control + "inReplyTo/");
				ReadControl(control);
				cB(pipBindingId, control + "ActionControl/PartnerPIPBindingId", false);
				ReadManifest(control + "Manifest");
			} else {
				cB(pipCode, root + "ProcessIdentity/GlobalProcessIndicatorCode", true);
				cB(pipInstanceId, root + "ProcessIdentity/InstanceIdentifier", true);
				cB(pipVersion, root + "ProcessIdentity/VersionIdentifier", true);
				cB(globalProcessCode, root + "ProcessIdentity/GlobalProcessCode", false);
				cB(fromService, root + "ServiceRoute/fromService/GlobalBusinessServiceCode", true);
				cB(toService, root + "ServiceRoute/toService/GlobalBusinessServiceCode", true);
				string control = root + "TransactionControl/";
				cB(fromRole, control + "fromRole/GlobalPartnerRoleClassificationCode", true);
				cB(senderId, control + "fromRole/GlobalBusinessIdentifier", false);
				cB(fromPartnerClass, control + "fromRole/GlobalPartnerClassificationCode", false);
				cB(toRole, control + "toRole/GlobalPartnerRoleClassificationCode", true);
				cB(receiverId, control + "toRole/GlobalBusinessIdentifier", false);
				cB(toPartnerClass, control + "toRole/GlobalPartnerClassificationCode", false);
				cB(transactionCode, control + "TransactionIdentity/GlobalTransactionCode", false);
				cB(transactionId, control + "TransactionIdentity/InstanceIdentifier", false);
				ReadControl(control);
				cB(trackingId, control + "messageTrackingID/InstanceIdentifier", true);
				ReadReply(control + "inReplyTo/");
				TextValue usage = new TextValue();
				cB(usage, control + "GlobalUsageCode", true);
				if (usage.A("test")) usageCode = 0;
				else if (usage.A("production")) usageCode = 1;
				else throw new EdiEngineException(3008, "Unknown value for GlobalUsageCode.");
			}
		}

		private void ReadRoute(string control) {
			cB(fromRole, control + "fromRole/GlobalPartnerRoleClassificationCode", true);
			cB(fromService, control + "fromService/GlobalBusinessServiceCode", true);
			cB(toRole, control + "toRole/GlobalPartnerRoleClassificationCode", true);
			cB(toService, control + "toService/GlobalBusinessServiceCode", true);
		}

		private void ReadControl(string control) {
			F(signalMessage, QY(control + "SignalControl"));
			F(actionMessage, !signalMessage.K("Yes"));
			cB(signalCode, control + "SignalControl/GlobalBusinessSignalCode", false);
			cB(signalVersion, control + "SignalControl/VersionIdentifier", false);
			cB(actionCode, control + "ActionControl/GlobalBusinessActionCode", false);
			cB(actionStandardName, control + "ActionControl/MessageStandardName", false);
			cB(actionStandardVersion, control + "ActionControl/VersionIdentifier", false);
		}

		private void ReadReply(string reply) {
			F(replyMessage, QY(reply + "ActionIdentity"));
			cB(originalActionCode, reply + "ActionIdentity", false);
			cB(originalStandardName, reply + "MessageStandardName", false);
			cB(originalStandardVersion, reply + "VersionIdentifier", false);
			cB(originalTrackingId, reply + "messageTrackingID/InstanceIdentifier", false);
		}

		// The attachments named in the manifest are the parts that follow the content in the
		// entity set with T(IEg, int, string).
		private void ReadManifest(string manifest) {
			attachments.Clear();
			if (attachmentEntity == null) return;
			for (int a = 1; QY(manifest + "/Attachment[" + a + "]"); a++) {
				int index = attachmentIndex + a - 1;
				if (index >= attachmentEntity.KU().j()) throw new EdiEngineException(3006, "Attachment " + a + " named in the manifest is missing.");
				IEq part = (IEq)attachmentEntity.Bm(index);
				TextValue text = new TextValue();
				cB(text, manifest + "/Attachment[" + a + "]/UniversalResourceIdentifier", false);
				part.C(text.x());
				cB(text, manifest + "/Attachment[" + a + "]/FreeFormText", false);
				part.e(text.x());
				if (attachmentDirectory.Length > 0) part.y(attachmentDirectory);
				attachments.Add(part);
			}
		}

		/// <summary>The entity and part index the attachments are read from, and where they are kept.</summary>
		public void T(IEg entity, int index, string directory) {
			attachmentEntity = entity;
			attachmentIndex = index;
			attachmentDirectory = directory ?? "";
		}

		public EngineArrayList bA() { return attachments; }
		public EngineArrayList bm() { return qos; }
		public void ox(bool value) { includeProlog = value; cun = true; }
		public string y() { return domainAttribute.x(); }
		public void P(string value) { S(domainAttribute, value); }

		public string bJ() { return receiverId.x(); }
		public void od(string value) { S(receiverId, value); }
		public string bX() { return senderId.x(); }
		public void oW(string value) { S(senderId, value); }
		public string T() { return trackingId.x(); }
		public void S(string value) { S(trackingId, value); }
		public string bL() { return globalProcessCode.x(); }
		public void ok(string value) { S(globalProcessCode, value); }
		public string bE() { return fromPartnerClass.x(); }
		public void oN(string value) { S(fromPartnerClass, value); }
		public string bK() { return toPartnerClass.x(); }
		public void oe(string value) { S(toPartnerClass, value); }
		public string bV() { return transactionCode.x(); }
		public void oZ(string value) { S(transactionCode, value); }
		public string bP() { return transactionId.x(); }
		public void xh(string value) { S(transactionId, value); }

		public bool Z() { return C(actionMessage); }
		public void oJ(bool value) { F(actionMessage, value); }
		public string bg() { return actionCode.x(); }
		public void oS(string value) { S(actionCode, value); }
		public string bb() { return actionStandardName.x(); }
		public void oF(string value) { S(actionStandardName, value); }
		public string bQ() { return actionStandardVersion.x(); }
		public void oP(string value) { S(actionStandardVersion, value); }
		public string F() { return businessActivity.x(); }
		public void F(string value) { S(businessActivity, value); }
		public bool bS() { return C(signalMessage); }
		public void og(bool value) { F(signalMessage, value); }
		public string bn() { return signalCode.x(); }
		public void ol(string value) { S(signalCode, value); }
		public string bT() { return signalVersion.x(); }
		public void oy(string value) { S(signalVersion, value); }

		public string o() { return fromRole.x(); }
		public void l(string value) { S(fromRole, value); }
		public string m() { return fromService.x(); }
		public void y(string value) { S(fromService, value); }
		public new string K() { return toRole.x(); }
		public void oh(string value) { S(toRole, value); }
		public string P() { return toService.x(); }
		public void oo(string value) { S(toService, value); }

		public new bool w() { return C(replyMessage); }
		public void b(bool value) { F(replyMessage, value); }
		public string d() { return originalActionCode.x(); }
		public void C(string value) { S(originalActionCode, value); }
		public string r() { return originalStandardName.x(); }
		public void d(string value) { S(originalStandardName, value); }
		public new string i() { return originalStandardVersion.x(); }
		public void e(string value) { S(originalStandardVersion, value); }
		public string A() { return originalTrackingId.x(); }
		public void Z(string value) { S(originalTrackingId, value); }

		public int bh() { return usageCode; }
		public void ob(int value) { usageCode = value; cun = true; }
		public string bu() { return pipBindingId.x(); }
		public void oC(string value) { S(pipBindingId, value); }
		public string bF() { return pipCode.x(); }
		public void oV(string value) { S(pipCode, value); }
		public string by() { return pipInstanceId.x(); }
		public void oM(string value) { S(pipInstanceId, value); }
		public string bo() { return pipVersion.x(); }
		public void ot(string value) { S(pipVersion, value); }
		public bool bw() { return C(partnerKnown); }
		public void oR(bool value) { F(partnerKnown, value); }
		public string bd() { return partnerId.x(); }
		public void oa(string value) { S(partnerId, value); }
		public string br() { return partnerLocation.x(); }
		public void oQ(string value) { S(partnerLocation, value); }
		public string bi() { return partnerUrl.x(); }
		public void oI(string value) { S(partnerUrl, value); }
	}
}
