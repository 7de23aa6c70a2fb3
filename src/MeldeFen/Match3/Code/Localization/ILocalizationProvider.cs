namespace MeldeFen.Match3.Code.Localization
{
    /// <summary>
    /// Text for a localisation key.
    /// </summary>
    public interface ILocalizationProvider
    {
        string Get(string key);
    }
}
