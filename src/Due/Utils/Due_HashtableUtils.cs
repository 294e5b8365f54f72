/*
 * Helpers for non-generic Hashtables that tolerate null tables. Reads are typed and fall back to a
 * default, and writes create the table when none exists. A copy-on-write variant leaves the
 * caller's table untouched. The class can also snapshot an object's public members by reflection
 * and turn a table into text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Due.Utils;
using FenreTix.Classes.Utils;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_HashtableUtils
    {
        public static T SafeGet<T>(Hashtable ht, string key, T defValue)
        {
            if (ht == null)
                return defValue;
            // A missing key and a key stored with a null value both return defValue; any other
            // value is handed to Due_ReflectionUtils.ExecuteConvert along with defValue.
            object o = ht[key];
            if (o == null)
                return defValue;
            return Due_ReflectionUtils.ExecuteConvert<T>(o, defValue);
        }

        public static Hashtable SafeSet<T>(Hashtable ht, string key, T val)
        {
            // The given table is changed in place and returned; a new table is created only when
            // ht is null.
            Hashtable res = (ht != null) ? ht : new Hashtable();
            res[key] = val;
            return res;
        }

        public static Hashtable SafeSetAndClone<T>(Hashtable ht, string key, T val)
        {
            if (ht == null)
                return SafeSet(ht, key, val);
            // Clone is shallow: the copy gets the new key while the caller's table is unchanged,
            // but both tables refer to the same value objects.
            Hashtable newHT = (Hashtable)ht.Clone();
            return SafeSet(newHT, key, val);
        }

        public static Hashtable GetPublicPropertiesAndFields(object o)
        {
            Hashtable res = new Hashtable();
            if (o == null)
                return res;

            // GetProperties() with no flags returns public static properties as well as instance
            // ones, and the same holds for GetFields() below.
            PropertyInfo[] ps = o.GetType().GetProperties();
            foreach (PropertyInfo p in ps)
            {
                res[p.Name] = p.GetValue(o, null);
            }
            FieldInfo[] fs = o.GetType().GetFields();
            foreach (FieldInfo f in fs)
            {
                res[f.Name] = f.GetValue(o);
            }

            return res;
        }

        public static string ToString(Hashtable ht)
        {
            if (ht == null)
                return null;

            StringBuilder sb = new StringBuilder();
            foreach (object obj in ht)
            {
                if (obj != null)
                {
                    if (typeof(KeyValuePair<string, object>) == obj.GetType())
                    {
                        KeyValuePair<string, object> kvp = (KeyValuePair<string, object>)obj;
                        sb.Append("{{");
                        sb.Append(kvp.Key);
                        sb.Append("}={");
                        sb.Append(kvp.Value);
                        sb.Append("}}");
                    }
                    // Each entry is written as "{{key}={value}}", e.g. key "a" with value 1 gives
                    // "{{a}={1}}". Entries have no separator and follow the table's enumeration
                    // order.
                    if (typeof(DictionaryEntry) == obj.GetType())
                    {
                        DictionaryEntry de = (DictionaryEntry)obj;
                        sb.Append("{{");
                        sb.Append(de.Key);
                        sb.Append("}={");
                        sb.Append(de.Value);
                        sb.Append("}}");
                    }
                }
            }
            return sb.ToString();
        }
    }
}
