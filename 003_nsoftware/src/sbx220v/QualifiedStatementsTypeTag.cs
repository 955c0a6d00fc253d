namespace sbx220v
{
    /*
     * Contains the description of QC statement types.
     */
    [ZF("QualifiedStatementsType")]
    public class QualifiedStatementsTypeTag
	{
        /// <summary>
        /// Holds no state; only the ZF attribute gives it a role.
        /// </summary>
        public QualifiedStatementsTypeTag()
        {
        }
	}
}
