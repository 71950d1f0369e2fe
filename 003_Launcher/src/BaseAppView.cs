namespace Launcher
{
    /// <summary>
    /// Базовый класс для всех подприложений
    /// </summary>
    public class BaseAppView
    {
        /// <summary>
        /// Plain holder without change notification; UI bindings will not see later updates to
        /// these properties.
        /// </summary>
        private Project m_type;
        private SubAppView m_subView;
        /// <summary>
        /// Выбранный тип проекта
        /// </summary>
        public Project Type { get => m_type; set => m_type = value; }
        /// <summary>
        /// Активная страница
        /// </summary>
        public SubAppView SubAppView { get => m_subView; set => m_subView = value; }
    }
}
