using System.Collections.Generic;

namespace Launcher.Service
{
    /// <summary>
    /// Purchase check for special products. The licence service is not part of the launcher, so
    /// every category answers "no access"; nothing in the program grants it.
    /// </summary>
    public class LauncherService
    {
        #region Fields
        private readonly HashSet<string> m_grantedCategories = new HashSet<string>();
        #endregion

        public static LauncherService Instance { get; } = new LauncherService();

        public bool HasSpecialProductAccess(string category)
        {
            return category != null && m_grantedCategories.Contains(category);
        }

        /// <summary>
        /// For tests only; the program never calls it.
        /// </summary>
        internal void SetAccessForTest(string category)
        {
            m_grantedCategories.Add(category);
        }
    }
}
