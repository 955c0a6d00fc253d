namespace XWData
{
    /// <summary>Where a product's current version is downloaded from, and the account to use.</summary>
    public interface IWebData
    {
        string Program { get; }
        string BaseURL { get; }
        string Username { get; set; }
        string Password { get; set; }
        string CurrentVersionFilename { get; }
        string ProductionFullURL { get; }
    }
}
