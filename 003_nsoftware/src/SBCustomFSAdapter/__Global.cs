namespace SBCustomFSAdapter
{
    /// <summary>The unit's function holder (absent from the first commit, written from the archive units' calls).</summary>
    public partial class __Global
    {
    }
}
