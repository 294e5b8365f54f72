/*
 * Reports whether an antivirus is registered on this machine by counting AntivirusProduct
 * instances through WMI in two namespaces and merging both results into a tri-state answer.
 */
using Due.Utils;
using log4net;
using System;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Utility per Antivirus
    /// </summary>
    [ComVisible(true)] 
    public static class Due_AntivirusUtils
    {
        private static ILog _log = LogManager.GetLogger(typeof(Due_AntivirusUtils));

        /// <summary>
        /// Metodo che verifica se è installato un antivirus
        /// </summary>
        /// <returns>true la prima volta che trova un antivirus</returns>
        public static bool? IsAntivirusInstalled()
        {
            bool? result = IsAntivirusInstalled("\\\\" + Environment.MachineName + "\\root\\SecurityCenter");
            bool? resultSecurityCenter2 = IsAntivirusInstalled("\\\\" + Environment.MachineName + "\\root\\SecurityCenter2");

            // Null only when both queries failed.
            if (result == null && resultSecurityCenter2 == null)
                return null;

            // Either namespace reporting a product is enough. Example: SecurityCenter fails (null)
            // and SecurityCenter2 finds one product (true), so the result is true.
            if ((result.HasValue && result.Value) || (resultSecurityCenter2.HasValue && resultSecurityCenter2.Value))
                return true;

            // Reached when at least one query succeeded and none found a product, including when
            // the other query failed.
            return false;
        }

        /// <summary>
        /// Returns true or false from the instance count, or null for an empty path or any
        /// exception.
        /// </summary>
        private static bool? IsAntivirusInstalled(string wmipathstr)
        {
            if (!Due_StringUtils.HasContent(wmipathstr)) return null;

            try
            {
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(wmipathstr, "SELECT * FROM AntivirusProduct"))
                using (System.Management.ManagementObjectCollection instances = searcher.Get())
                {
                    return instances.Count > 0;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and turned into null, so callers never see the exception.
                _log.Error("IsAntivirusInstalled on path '" + wmipathstr + "'", ex);
                return null;
            }
        }
    }
}
