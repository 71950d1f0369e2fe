namespace Launcher
{
    /// <summary>
    /// Several values share an NT version, so the version alone cannot tell them apart; the product
    /// type in OSVERSIONINFOEX is needed as well.
    /// </summary>
    public enum OS
    {
        //не известная система
        Unknown,
        //не поддерживаемая система
        NotSupported,
        /// <summary>
        /// No NT version is given for these members.
        /// </summary>
        Windows10,
        Windows11,
        /// <summary>
        /// windows NT 6.0
        /// </summary>
        WindowsServer2008,
        /// <summary>
        /// windows NT 6.1
        /// </summary>
        WindowsServer2008R2,
        /// <summary>
        /// windows NT 6.1
        /// </summary>
        Windows7,
        /// <summary>
        /// windows NT 6.2
        /// </summary>
        WindowsServer2012,
        /// <summary>
        /// windows NT 6.2
        /// </summary>
        Windows8,
        /// <summary>
        /// windows NT 6.3
        /// </summary>
        Windows81,
        /// <summary>
        /// windows NT 6.3
        /// </summary>
        WindowsServer2012R2,
        /// <summary>
        /// Server releases without an NT version in their remarks.
        /// </summary>
        WindowsServer2016,
        WindowsServer2019,
        WindowsServer2022
    }
}
