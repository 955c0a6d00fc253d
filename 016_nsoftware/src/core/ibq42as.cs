/*
 * Defines four consecutive integer constants, 303 to 306, on an internal ibq42ez subclass.
 */
#pragma warning disable 1591


namespace nsoftware.core {
	internal class ibq42as : ibq42ez {

		public const int M_INVOICELINEITEMSTATUSCOUNT = 303;
		public const int M_INVOICELINEITEMSTATUSDETAILCOUNT = 304;
		public const int M_INVOICELINEITEMSTATUSDETAILISHOMEINSURANCEPOLICYLINEITEMSTATUS = 305;
		public const int M_INVOICELINEITEMSTATUSDETAILISHOMEINSURANCEPOLICYLINEITEMSTATUSELEMENTNAME = 306;

/// <summary>
/// Passes writer and context unchanged to the base constructor, adding no state.
/// </summary>
internal ibq42as(int writer, nsoftware.core.j2cs.ibq42d context) : base(writer, context) {
}
	}

}
