using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Launcher.Service.WinApi.OSInfo
{
    /// <summary>
    /// Работает со сборкой ОС.
    /// </summary>
    class OSBuild
    {
        /// <summary>
        /// Версия сборки.
        /// </summary>
        private string _releaseId;
        /// <summary>
        /// Newer builds do not supply this value; DisplayVersion falls back to it only when
        /// DisplayVersion itself is missing.
        /// </summary>
        [Obsolete("Works until Windows 10 version 2009/20H2 (build 19042) only. Use DisplayVersion instead.")]
        public string ReleaseId => _releaseId;

        /// <summary>
        /// UBR.
        /// </summary>
        private string _ubr;
        /// <summary>
        /// Held as a string because GetString converts whatever the registry returns, including a
        /// DWORD, with ToString.
        /// </summary>
        public string UBR => _ubr;

        /// <summary>
        /// Display version.
        /// </summary>
        private string _displayVersion;
        public string DisplayVersion => _displayVersion;

        /// <summary>
        /// Принимает в <see cref="RegistryEntry"/> запись ReleaseID.
        /// Работает для версий Windows, не превышающих 2009/20H2 build 19042.
        /// </summary>
        private readonly RegistryEntry _userShellFolder = new RegistryEntry(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",//HKEY_LOCAL_MACHINE
            "ReleaseId",
            null);

        /// <summary>
        /// Принимает в <see cref="RegistryEntry"/> запись Update Build Revision (UBR).
        /// </summary>
        private readonly RegistryEntry _ubrRevision = new RegistryEntry(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",//HKEY_LOCAL_MACHINE
            "UBR",
            null);

        /// <summary>
        /// Принимает в <see cref="RegistryEntry"/> запись Display version.
        /// </summary>
        private readonly RegistryEntry _displayVersionnumber = new RegistryEntry(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", //HKEY_LOCAL_MACHINE
            "DisplayVersion", //Display version
            null);

        /// <summary>
        /// Инициализирует свойства класса <see cref="OSBuild"/>
        /// и возвращает заместителя в случае его отсутствия.
        /// </summary>
        public OSBuild()
        {
            // ReleaseId must be read before DisplayVersion, which uses it as a fallback.
            ReleaseIDinitialize();
            UBRinitialize();
            DisplayVersioninitialize();
        }

        /// <summary>
        /// Инициализирует ReleaseID.
        /// </summary>
        private void ReleaseIDinitialize()
        {
            _releaseId = GetString(
                _userShellFolder.FullPathToKey,
                _userShellFolder.ValueName,
                _userShellFolder.DefaultValueNotFound);
        }

        /// <summary>
        /// Инициализирует UBR.
        /// </summary>
        private void UBRinitialize()
        {
            _ubr = GetString(
                _ubrRevision.FullPathToKey,
                _ubrRevision.ValueName,
                _ubrRevision.DefaultValueNotFound);
        }

        /// <summary>
        /// Display version.
        /// </summary>
        private void DisplayVersioninitialize()
        {
            // When both values are absent, DisplayVersion stays null because each entry's default
            // is null.
            _displayVersion = GetString(
                _displayVersionnumber.FullPathToKey,
                _displayVersionnumber.ValueName,
                _displayVersionnumber.DefaultValueNotFound) ?? _releaseId;
        }

        /// <summary>
        /// Возвращает значение реестра.
        /// </summary>
        /// <param name="fullPathToKey">Реестр путь к ключу.</param>
        /// <param name="valueName">Реестровое имя значения.</param>
        /// <param name="defaultValue">Стандартное значение.</param>
        /// <returns>Возвращает строковое значение или <see langword="null"/>.</returns>
        private string GetString(string fullPathToKey, string valueName, object defaultValue)
        {
            // Registry.GetValue returns null when the key does not exist and the given default
            // when the value is missing; the ?. lets null pass through unchanged.
            return Microsoft.Win32.Registry.GetValue(fullPathToKey, valueName, defaultValue)?.ToString();
        }
    }

    /// <summary>
    /// Получает версию ОС через ntdll.
    /// </summary>
    class NativeOSVersion : OSVersionProviderBase
    {
        /// <summary>
        /// RtlGetVersion reports the real OS version without the compatibility shims that
        /// GetVersionEx applies; the structure's size field is expected to be set by the caller.
        /// </summary>
        [DllImport("ntdll.dll", EntryPoint = "RtlGetVersion", CharSet = CharSet.Unicode, SetLastError = true)]
        [SecurityCritical]
        internal static extern NTSTATUS RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        /// <summary>
        /// Получает версию ОС.
        /// </summary>
        /// <param name="versionInfo">Структура <see cref="OSVERSIONINFOEX"/>.</param>
        /// <returns>Возвращает версию ОС.</returns>
        public override NTSTATUS GetVersion(ref OSVERSIONINFOEX versionInfo)
        {
            return RtlGetVersion(ref versionInfo);
        }
    }
}
