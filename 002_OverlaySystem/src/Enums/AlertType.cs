namespace OverlaySystem.Enums
{
	/// <summary>
	/// Kind of alert a bubble shows; None means a plain hint.
	/// </summary>
	public enum AlertType
    {
        None,
        Error,
        Warning,
        Info
    }
}
