namespace Launcher.Updater
{
    /// <summary>
    /// Кто вызвал проверку обновлений
    /// </summary>
    public enum UpdateOwner
    {
        /// <summary>
        /// Сам лаунчер
        /// </summary>
        Launcher,
        /// <summary>
        /// Callers other than the launcher.
        /// </summary>
        CScalp,
        BeldaRex,
        /// <summary>
        /// Владелец не задан
        /// </summary>
        None
    }
}
