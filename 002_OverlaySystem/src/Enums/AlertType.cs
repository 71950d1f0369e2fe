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
        Info,
        /// <summary>
        /// Hint for a new user, such as the open-folder notice after a download.
        /// </summary>
        Novice,
        /// <summary>
        /// Step the user has to take, such as closing the app before its logs are zipped.
        /// </summary>
        Instruction,
        /// <summary>
        /// The launched program has exited.
        /// </summary>
        ProgramDown
    }
}
