/*
 * A code that holds one string value, can be written to and read from XML, and can be compared and
 * converted to and from string. Reads and writes of Value go through the virtual EnsureAndGetValue
 * and SetValue hooks. Here those hooks only store the string in _lazyValue, so subclasses can
 * change how the value is produced. Equality, hashing and ordering all depend on Value alone, and
 * the XML keeps it under a "codeValue" element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Codes
{
    [Serializable]
    [ComVisible(true)]
    public class MITEBEX_StringCode : MITEBEX_XmlSerializableDeserializable, MITEBEX_IBackupableCode
    {
        private const string _valueTagName = "codeValue";
        protected string _lazyValue;

        public MITEBEX_StringCode()
            : base()
        {
        }

        /// <summary>
        /// Assigns through the Value setter, so a subclass override of SetValue runs here too.
        /// </summary>
        public MITEBEX_StringCode(string val)
        {
            this.Value = val;
        }

        protected MITEBEX_StringCode(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #region interface, properties and methods

        [Description("The code value"), Browsable(false)]
        public virtual string Value
        {
            get { return this.EnsureAndGetValue(false); }
            set { this.SetValue(value); }
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this.Value, _valueTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            // A node without a "codeValue" element yields an empty string rather than null.
            this.Value = SerializationProcessor.FromParentXmlNode_String(nodo, _valueTagName, string.Empty);
        }

        public override string ToString()
        {
            return this.Value;
        }

        /// <summary>
        /// Checks a value by building a new instance of the runtime type through its string
        /// constructor. The value is valid when that constructor returns. Any failure, including a
        /// type with no such constructor, gives false.
        /// </summary>
        public virtual bool IsValueValid(string val)
        {
            try
            {
                Type ct = this.GetType();
                ConstructorInfo constructor = ct.GetConstructor(new Type[] { typeof(string) });
                constructor.Invoke(new object[] { val });

                return true;
            }
            catch
            {
                return false;
            }
        }

        public override string XmlNodeTagName
        {
            get { return "code"; }
        }

        #endregion

        #region utils

        /// <summary>
        /// The base hook returns the stored string. Overrides of this method and of SetValue decide
        /// how the value is kept.
        /// </summary>
        protected virtual string EnsureAndGetValue(bool forceRegeneration)
        {
            return _lazyValue;
        }

        protected virtual void SetValue(string value)
        {
            this._lazyValue = value;
        }

        #endregion

        #region MITEBEX_ICode interface

        /// <summary>
        /// Creates a new object that is a deep copy/clone of the current instance. This method is just a convenience wrapper for <c>System.Object.MemberWiseClone()</c>.
        /// </summary>
        /// <returns>A new object that is a copy/clone of this instance.</returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies fields shallowly. The value string is immutable, so setting
            // the copy's Value leaves the original alone.
            return this.MemberwiseClone();
        }

        public static Boolean operator !=(MITEBEX_StringCode l1, MITEBEX_StringCode l2)
        {
            return !(l1 == l2);
        }

        /// <summary>
        /// Null codes convert to null strings and null strings convert to null codes, so both
        /// conversions keep nullness.
        /// </summary>
        public static implicit operator string(MITEBEX_StringCode code)
        {
            if (object.ReferenceEquals(code, null)) { return null; }

            return code.Value;
        }

        public static implicit operator MITEBEX_StringCode(string code)
        {
            if (code == null) { return null; }

            return new MITEBEX_StringCode(code);
        }

        /// <summary>
        /// Values are compared with string ==, an ordinal, case-sensitive match, so codes "A" and
        /// "a" are different.
        /// </summary>
        public static Boolean operator ==(MITEBEX_StringCode l1, MITEBEX_StringCode l2)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(l1, l2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (object.ReferenceEquals(l1, null) || object.ReferenceEquals(l2, null))
            {
                return false;
            }

            // Return true if the fields match:
            return l1.Value == l2.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            MITEBEX_StringCode code = obj as MITEBEX_StringCode;
            if (code != (MITEBEX_StringCode)null)
            {
                return this.Value == code.Value;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the Value string, so codes that compare equal get the same hash.
            return Utils.MITEBEX_Utils.SafeCastToString(this.Value).GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Any code sorts after null, so comparing with null returns 1. Anything that is not an
            // MITEBEX_ICode throws. Otherwise the Value strings are ordered with string.Compare,
            // which uses the current culture.
            if (obj == null) { return 1; }

            if (!(obj is MITEBEX_ICode))
            {
                throw new MITEBEX_ArgumentException(1276, "Cannot compare '" + obj + "' with '" + (string)this + "'");
            }

            MITEBEX_ICode other = obj as MITEBEX_ICode;
            return string.Compare(this.Value, other.Value);
        }

        public int CompareTo(MITEBEX_ICode other)
        {
            if (other == null) { return 1; }

            return string.Compare(this.Value, other.Value);
        }

        #endregion

        /// <summary>
        /// Pairs this code with the token in a new MITEBEX_BackupCode.
        /// </summary>
        public MITEBEX_IBackupCode GetBackupCodeForToken(string token)
        {
            return new MITEBEX_BackupCode(this, token);
        }
    }
}
