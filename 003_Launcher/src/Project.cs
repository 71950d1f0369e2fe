namespace Launcher
{
    /// <summary>
    /// Перечисление проектов которые поддерживаются лаунчером
    /// </summary>
    public enum Project
    {
        /// <summary>
        /// Projects with no remarks of their own.
        /// </summary>
        BeldaRex,
        DiaryTraider,
        /// <summary>
        /// Проект PropBroker
        /// </summary>
        PropBroker,
        /// <summary>
        /// Проект бесплатных сигналов
        /// </summary>
        FreeSignals
    }
}
