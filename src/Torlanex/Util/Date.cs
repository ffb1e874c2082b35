namespace Torlanex.Util
{
    /// <summary>
    /// Only named by a using alias in Menu_Boot and Menu_Debug; nothing uses it.
    /// </summary>
    public class Date
    {
    }
}
