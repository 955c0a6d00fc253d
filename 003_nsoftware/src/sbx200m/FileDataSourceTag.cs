namespace sbx200m
{
    /// <summary>
    /// Empty marker type whose attribute names the value set accepted by SetDataSource (0, 1 or 2).
    /// </summary>
    [lC("FileDataSource")]
    public class FileDataSourceTag
    {
    }
}
