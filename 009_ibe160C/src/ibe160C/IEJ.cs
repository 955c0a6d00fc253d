/*
 * Holds a message preamble's authority code, version, usage code and timestamp, and turns them
 * into a Preamble XML document (QY) and reads them back from one (QN). Both methods branch on w():
 * when it returns 1 the authority code and version are nested under standardName and
 * standardVersion, and when it returns 0 a flat layout with DateTimeStamp and GlobalUsageCode is
 * used. The constructor runs pE so every value passes through its setter once before anything
 * reads it.
 */
using System;


namespace ibe160C {
	internal sealed class IEJ:Ivv{
		private TextValue authorityCode = new TextValue();
		private TextValue versionId = new TextValue();
		private int usageCode = 0;
		private TextValue timestamp = new TextValue();
		private bool writeProlog = true;
		public IEJ(System.Object owner):base(owner,"Preamble"){
			// Runs after the base constructor, so each value is reset through its setter and not
			// only through the field initializers.
			pE();
		}
		protected internal void pE() {
			// An EdiEngineException from any setter is swallowed, which leaves the setters after
			// it unrun, but base.OQ() still runs from the finally block.
			try {
				A("");
				this.v("");
				this.l(0);
				C("");
			}
			catch (ibe160C.EdiEngineException) {
			}
			finally {
				base.OQ();
			}
		}
		protected internal override string QY() {
			TextValue xml=new TextValue();
			// With writeProlog false, both the XML declaration and the DOCTYPE line are left out.
			if (writeProlog) {
				xml.T("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				if (w() == 1) {
					xml.T("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
				}
				else if (w() == 0) {
					xml.T("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
				}
			}
			this.K(xml,"Preamble",0,true);
			if (w() == 1) {
				this.S(xml,"standardName","GlobalAdministeringAuthorityCode",authorityCode,1);
				this.S(xml,"standardVersion","VersionIdentifier",versionId,1);
			}
			else if (w() == 0) {
				this.P(xml,"DateTimeStamp",timestamp,1);
				this.P(xml,"GlobalAdministeringAuthorityCode",authorityCode,1);
				// usageCode 0 writes Test and 1 writes Production; any other number writes no
				// GlobalUsageCode element.
				switch (usageCode) {
					case 0:
						q(xml,"GlobalUsageCode","Test",1);
						break;
					case 1:
						q(xml,"GlobalUsageCode","Production",1);
						break;
					}
				this.P(xml,"VersionIdentifier",versionId,1);
			}
			cf(xml,"Preamble",0);
			return xml.x();
		}
		protected internal override void QN() {
			TextValue usage;
			if (w() == 1) {
				cB(authorityCode,"/Preamble/standardName/GlobalAdministeringAuthorityCode",true);
				cB(versionId,"/Preamble/standardVersion/VersionIdentifier",true);
			}
			else if (w() == 0) {
				cB(versionId,"/Preamble/VersionIdentifier",true);
				cB(timestamp,"/Preamble/DateTimeStamp",true);
				cB(authorityCode,"/Preamble/GlobalAdministeringAuthorityCode",true);
				usage=new TextValue();
				cB(usage,"/Preamble/GlobalUsageCode",true);
				// The text read back is mapped to the same 0/1 codes that QY writes; text that A
				// matches to neither raises error 3008, so usageCode never takes an unknown value
				// here.
				if (usage.A("test")) {
					usageCode=0;
				}
				else if (usage.A("production")) {
					usageCode=1;
				}
				else {
					throw new ibe160C.EdiEngineException(3008,"Unknown value for GlobalUsageCode.");
				}
			}
		}
		public bool pO() {
			return writeProlog;
		}
		public string pg() {
			return authorityCode.x();
		}
		public string ph() {
			return versionId.x();
		}
		public int pk() {
			return usageCode;
		}
		public string pQ() {
			return timestamp.x();
		}
		public void b(bool value) {
			writeProlog=value;
		}
		public void A(string value) {
			this.S(authorityCode,value);
		}
		public void v(string value) {
			this.S(versionId,value);
		}
		public void l(int value) {
			usageCode=value;
			// Unlike the string setters, this also sets the inherited cun flag.
			cun=true;
		}
		public void C(string value) {
			this.S(timestamp,value);
		}
	}
}
