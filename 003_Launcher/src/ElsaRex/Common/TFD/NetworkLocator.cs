namespace ElsaRex.Common.TFD
{
    /// <summary>
    /// Log tag for the address probing in WebRequestHelper.GetUrlFromLocator.
    /// </summary>
    internal class NetworkLocator
    {
    }
}
