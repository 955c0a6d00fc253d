// Moved unchanged from Core/ca29308124e7dc358431d975c48a2921815c5baf88e114387f120bcde773951d_0.output.cs, which
// stays out of the build: the SP session-stage converters the SAML SP host (Core.SamlSpServerHost) calls.
namespace Core {
	public partial class SamlBindingConverters {
		public static string SPSessionStageEnumToStr(SBSAMLServiceProvider.TSBSAMLSPStage Stage) {
			string result = SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(Stage);
			return result;
		}

		public static SBSAMLServiceProvider.TSBSAMLSPStage SPSessionStageStrToEnum(string S) {
			SBSAMLServiceProvider.TSBSAMLSPStage result = SBSAMLServiceProvider.__Global.SPSessionStageStrToEnum(S);
			return result;
		}
	}
}
