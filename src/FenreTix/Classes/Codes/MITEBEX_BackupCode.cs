using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.Serialization;

using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Codes
{
    /// <summary>
    /// A code which is used to identify an instance of <see cref="MITEBEX_DeletedItem"/>. 
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public sealed class MITEBEX_BackupCode : MITEBEX_StringCode, MITEBEX_IBackupCode
    {
        /// <summary>
        /// If the <see cref="BackupToken"/> = '1234' and the <see cref="ItemCode"/> = "Hyde.Line#232.Cs.3452", then the <see cref="MITEBEX_BackupCode"/> will be: "Hyde.Line#232.Cs.3452.1234"
        /// </summary>
        public const char BACKUP_CONCATENATION_CHAR = '.';

        /// <summary>
        /// Item code and token are kept apart so ItemCode and BackupToken are returned without
        /// reparsing Value.
        /// </summary>
        private MITEBEX_ICode _itemCode;
        private string _backupToken;

        /// <summary>
        /// Initializes a new instance from a string backup code, which contains the backup key at the end of its content
        /// </summary>
        /// <param name="backupCode">The string backup code</param>
        public MITEBEX_BackupCode(string backupCode)
        {
            if (!MITEBEX_Utils.HasReadableContent(backupCode))
            {
                throw new MITEBEX_ArgumentNullException(5671265, "backupCode", "Cannot set an invalid InternalCode");
            }

            // Splits at the last '.', since the item code may contain dots but Initialize forbids
            // them in the token. For example, "Hyde.Line#232.Cs.3452.1234" gives item code
            // "Hyde.Line#232.Cs.3452" and token "1234".
            int lastPointIndex = backupCode.LastIndexOf(BACKUP_CONCATENATION_CHAR);

            if (lastPointIndex < 0)
            {
                throw new MITEBEX_ArgumentException(5671445, "The given backup code doesn't contains a valid splitter '" + BACKUP_CONCATENATION_CHAR + "'", "backupCode");
            }

            string keyCodeValue = backupCode.Substring(0, lastPointIndex) ;
            MITEBEX_StringCode itemCode = new MITEBEX_StringCode(keyCodeValue);
            // A trailing '.' yields an empty token, which Initialize rejects.
            string token = backupCode.Substring(lastPointIndex + 1);

            Initialize(itemCode, token);
        }
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="itemCode">An instance of <see cref="MITEBEX_ICode"/> containing the <see cref="Value"/> of the item to identify</param>
        /// <param name="backupToken">A token generated starting from a timestamp</param>
        public MITEBEX_BackupCode(MITEBEX_ICode itemCode, string backupToken)
        {
            Initialize(itemCode, backupToken);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="MITEBEX_BackupCode"/>
        /// </summary>
        /// <param name="itemCode">An istance of <see cref="MITEBEX_ICode"/> to which add the backup code</param>
        /// <param name="backupToken">The backup token of the item</param>
        private void Initialize(
            MITEBEX_ICode itemCode,
            string backupToken)
        {
            if (itemCode == null)
                throw new MITEBEX_ArgumentNullException(1268, "itemCode", "Cannot set an invalid InternalCode");

            _itemCode = itemCode;

            if (!MITEBEX_Utils.HasReadableContent(backupToken))
                throw new MITEBEX_ArgumentException(1269, "Cannot set an invalid BackupToken", "backupToken");

            // Keeps parsing reversible. A dot in the token would move the last-dot split, so the
            // code could not be read back into the same parts.
            if (backupToken.Contains(BACKUP_CONCATENATION_CHAR.ToString()))
                throw new MITEBEX_ArgumentException(1269, "Cannot set " + this.GetType() + " using a backupToken containing the BACKUP_CONCATENATION_CHAR ('" + BACKUP_CONCATENATION_CHAR + "'). This would generate syntax incoherences in backup codes parsing", "backupToken");

            _backupToken = backupToken;
            // Value is built once here from the item code's current Value. It does not follow
            // later changes to that code.
            _lazyValue = _itemCode.Value + BACKUP_CONCATENATION_CHAR + backupToken;
        }

        /// <summary>
        /// Deserializes an instance of <see cref="MITEBEX_BackupCode"/> from serialization data
        /// </summary>
        /// <param name="info">A <see cref="System.Runtime.Serialization.SerializationInfo"/> object</param>
        /// <param name="context">A <see cref="System.Runtime.Serialization.StreamingContext"/> object</param>
        public MITEBEX_BackupCode(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Reads the code value and parses it as the string constructor does, since Value can't
        /// be set.
        /// </summary>
        public override void FromXmlNode(System.Xml.XmlNode nodo)
        {
            MITEBEX_BackupCode parsed = new MITEBEX_BackupCode(SerializationProcessor.FromParentXmlNode_String(nodo, "codeValue", string.Empty));
            Initialize(parsed.ItemCode, parsed.BackupToken);
        }

        #region Readonly properties

        #region MITEBEX_BackupCode Members

        /// <summary>
        /// Gets the item code
        /// </summary>
        public MITEBEX_ICode ItemCode
        {
            get { return _itemCode; }
        }

        /// <summary>
        /// Gets the backup token
        /// </summary>
        public string BackupToken
        {
            get { return _backupToken; }
        }

        #endregion

        #endregion

        #region Unsettable properties

        #region MITEBEX_StringCode Members
        /// <summary>
        /// Raised to ensure that <see cref="Value"/> can't be set
        /// </summary>
        [Description("The code value")]
        [Browsable(false)]
        public override string Value
        {
            get { return _lazyValue; }
            // Value is derived from the item code and token, so setting it always throws.
            set { throw new MITEBEX_InvalidOperationException(1270, "Cannot set the value of a " + this.GetType()); }
        }

        #endregion

        #endregion

        #region Static utility methods
        /// <summary>
        /// Returns the backup token of a backupToken
        /// </summary>
        /// <param name="backupCode">A string representing a backup code, which type is <see cref="MITEBEX_BackupCode"/></param>
        /// <returns>The backup token, extracted from the given backup code</returns>
        public static string GetToken(string backupCode)
        {
            if (!MITEBEX_Utils.HasReadableContent(backupCode))
                throw new MITEBEX_ArgumentException(1321, "Cannot return the backup token of an invalid backup code string", "backupCode");

            int lastPointIndex = backupCode.LastIndexOf(BACKUP_CONCATENATION_CHAR);
            
            if (lastPointIndex < 0)
                throw new MITEBEX_ArgumentException(1322, "Cannot find the BACKUP_CONCATENATION_CHAR ('" + BACKUP_CONCATENATION_CHAR + "') inside the given code '" + backupCode + "'", "backupCode");

            // A code ending in '.' is rejected here, so the returned token is never empty. A code
            // with no '.' throws 1322 from the check above.
            if (lastPointIndex == backupCode.Length - 1)
                throw new MITEBEX_ArgumentException(1322, "The BACKUP_CONCATENATION_CHAR ('" + BACKUP_CONCATENATION_CHAR + "') must not be at the end of the given backup code ('" + backupCode + "')", "backupCode");

            return backupCode.Substring(lastPointIndex + 1);
        }

        #endregion
    }
}
