using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace Launcher.Metadata
{
    internal static class AssemblyInfo
    {
        /// <summary>
        /// Returns only the first matching attribute, ignoring inherited ones, or null when the
        /// assembly has none.
        /// </summary>
        internal static object GetAttribute(Type a)
        {
            object c = null;
            // ExecutingAssembly is the assembly that contains this class, not necessarily the
            // program's entry assembly.
            object[] d = ExecutingAssembly.GetCustomAttributes(a, false);

            if (d.Length != 0)
            {
                c = d[0];
            }

            return c;
        }


        [System.Runtime.CompilerServices.SpecialName]
        internal static string GetTrademark()
        {
            string result;

            // An empty value counts as not yet loaded, so a missing or empty attribute is looked
            // up again on every call.
            if (String.IsNullOrEmpty(trademark))
            {
                object a = GetAttribute(typeof(AssemblyTrademarkAttribute));

                if (a != null)
                {
                    trademark = ((AssemblyTrademarkAttribute)a).Trademark;
                }
            }

            result = trademark;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static string GetCopyright()
        {
            string result;

            // Same caching rule as the trademark: an empty value triggers a fresh lookup each
            // time.
            if (String.IsNullOrEmpty(copyright))
            {
                object a = GetAttribute(typeof(AssemblyCopyrightAttribute));

                if (a != null)
                {
                    copyright = ((AssemblyCopyrightAttribute)a).Copyright;
                }
            }

            result = copyright;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static System.Version GetFileVersion()
        {
            System.Version result;

            // Null means not loaded; a missing attribute keeps it null and causes a new lookup on
            // the next call.
            if (fileVersion == null)
            {
                object a = GetAttribute(typeof(AssemblyFileVersionAttribute));

                if (a != null)
                {
                    System.Version.TryParse(((AssemblyFileVersionAttribute)a).Version, out fileVersion);
                }
            }

            result = fileVersion;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static string GetCompany()
        {
            string result;

            // Empty means not loaded; a missing attribute returns an empty string and is looked up
            // again later.
            if (String.IsNullOrEmpty(company))
            {
                object a = GetAttribute(typeof(AssemblyCompanyAttribute));

                if (a != null)
                {
                    company = ((AssemblyCompanyAttribute)a).Company;
                }
            }

            result = company;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static string GetProduct()
        {
            string result;

            if (String.IsNullOrEmpty(product))
            {
                object a = GetAttribute(typeof(AssemblyProductAttribute));

                if (a != null)
                {
                    product = ((AssemblyProductAttribute)a).Product;
                }
            }

            result = product;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal static string GetTitle()
        {
            string result;

            if (String.IsNullOrEmpty(title))
            {
                object a = GetAttribute(typeof(AssemblyTitleAttribute));

                if (a != null)
                {
                    title = ((AssemblyTitleAttribute)a).Title;
                }
            }

            result = title;
            return result;
        }

        /// <summary>
        /// The strings start empty rather than null, so callers never get null from the string
        /// getters.
        /// </summary>
        static AssemblyInfo()
        {

            ExecutingAssembly = Assembly.GetExecutingAssembly();
            trademark = String.Empty;
            copyright = String.Empty;
            fileVersion = null;
            company = String.Empty;
            product = String.Empty;
            title = String.Empty;
        }

        private static readonly Assembly ExecutingAssembly;
        private static string trademark;
        private static string copyright;
        private static System.Version fileVersion;
        private static string company;
        private static string product;
        private static string title;
    }
}
