namespace XWFIM
{
    /// <summary>How the product was installed locally.</summary>
    public enum InstallType
    {
        NotSet
    }
}
