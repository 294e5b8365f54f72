using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace FenreTix.Classes.Membership
{
    /// <summary>
    /// A value kept in an XML file (XmlSerializer), read the first time it is asked for;
    /// a missing file gives a new empty value.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_XmlPersistable<T> where T : class, new()
    {
        private readonly string _fileName;
        private T _value;

        public MITEBEX_XmlPersistable(string fileName)
        {
            this._fileName = fileName;
        }

        public T Value
        {
            get
            {
                lock (this)
                {
                    if (this._value == null)
                    {
                        if (File.Exists(this._fileName))
                        {
                            using (FileStream stream = File.OpenRead(this._fileName))
                            {
                                this._value = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                            }
                        }
                        else
                        {
                            this._value = new T();
                        }
                    }
                    return this._value;
                }
            }
        }
    }
}
