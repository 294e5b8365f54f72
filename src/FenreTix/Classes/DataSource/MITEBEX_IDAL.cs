using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// A store of XML items that can also be written, backed up, searched and given resources.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDAL : MITEBEX_IReadOnlyDAL, MITEBEX_IResourceManager
    {
        /// <summary>
        /// Returns the codes of the backups the save made (none unless the mode asks for one).
        /// </summary>
        MITEBEX_IBackupCode[] SaveData(XmlNode data, MITEBEX_ICode key, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity);

        void DeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        bool CheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        bool CheckIfDataSaveIsAllowed(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        MITEBEX_ICode[] GetAllKeys();

        MITEBEX_IBackupCode[] GetAllBackupCodes(MITEBEX_IBackupableCode itemKey);

        bool CheckBackupDataExistence(MITEBEX_IBackupCode backupKey);

        XmlNode LoadBackupData(MITEBEX_IBackupCode backupKey);

        void DeleteBackupData(MITEBEX_IBackupCode backupKey);

        KeyValuePair<MITEBEX_ICode, XmlNode>[] FindBySearchHandler(string searchHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity);

        int CountBySearchHandler(string countHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity);

        object ExecuteScript(string script, string scriptType, string scriptMode, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity);
    }
}
