namespace Launcher.Service.WinApi
{
    /// <summary>
    /// Реестровая запись, регистр.
    /// </summary>
    public readonly struct RegistryEntry
    {
        /// <summary>
        /// Путь к ключу.
        /// </summary>
        private readonly string _fullPathToKey;

        /// <summary>
        /// Имя значения.
        /// </summary>
        private readonly string _valueName;

        /// <summary>
        /// Возвращает ключ.
        /// </summary>
        public string FullPathToKey => _fullPathToKey;

        /// <summary>
        /// Возвращает имя значения.
        /// </summary>
        public string ValueName => _valueName;

        /// <summary>
        /// Значение, возвращаемое, если запись не найдена.
        /// </summary>
        public string DefaultValueNotFound => _defaultValueNotFound;

        /// <summary>
        /// Инициализация структуры
        /// </summary>
        /// <param name="fullPathToKey">Путь реестра</param>
        /// <param name="valueName">Имя реестрового значения</param>
        /// <param name="defaultValue">Стандартное значение</param>
        public RegistryEntry(string fullPathToKey, string valueName, string defaultValue)
        {
            // The default value is returned by callers when the registry key or value is absent.
            _fullPathToKey = fullPathToKey;
            _valueName = valueName;
            _defaultValueNotFound = defaultValue;
        }

        /// <summary>
        /// Значение по умолчанию, если запись не найдена.
        /// </summary>
        private readonly string _defaultValueNotFound;
    }
}
