using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    /// <summary>
    /// Utility per le collections generiche più particolari... da usare come Extension Methods
    /// </summary>
    [ComVisible(true)] 
    public static class Due_CollectionUtils
    {
        /// <summary>
        /// Carattere per splittare secondo lo standard RFC4180
        /// </summary>
        public const char RFC4180_CSV_SPLITTER = ',';

        /// <summary>
        /// Carattere spltter di default per i lavori con file CSV
        /// </summary>
        public const char DEFAULT_CSV_SPLITTER = ';';

        /// <summary>
        /// Carattere con cui vengono sostituiti eventuali caratteri spltter all'interno dei valori dei campi
        /// </summary>
        public const char DEFAULT_CSV_SPLITTER_SUBSTITUTE = ' ';

        #region CSV Management

        /// <summary>
        /// Ritorna il valore escapato per l'inserimento di una stringa all'interno di un field di CSV (RFC4180)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToCsvFieldValue(string value)
        {
            // A null value becomes an empty string. No quoting is done: ';' and tab become spaces
            // and line breaks are removed, so "a;b\r\nc" gives "a bc". Commas are left as they
            // are.
            if (value == null) return string.Empty;

            string res = value;

            res = res.Replace(DEFAULT_CSV_SPLITTER, DEFAULT_CSV_SPLITTER_SUBSTITUTE);
            res = res.Replace('\t', DEFAULT_CSV_SPLITTER_SUBSTITUTE);
            res = res.Replace(Due_StringUtils.ReturnNewLine, string.Empty);
            res = res.Replace("\n", string.Empty);
            res = res.Replace("\r", string.Empty);

            return res;
        }

        #endregion

        /// <summary>
        /// Ritorna la stessa lista indicata ricasting degli elementi
        /// </summary>
        /// <typeparam name="ParentClass"></typeparam>
        /// <typeparam name="SubClass"></typeparam>
        /// <param name="srcList"></param>
        /// <returns></returns>
        public static List<ParentClass> ToParentClass<ParentClass, SubClass>(List<SubClass> srcList)
            where ParentClass : class
            where SubClass : ParentClass
        {
            // Copies into a new list with the same elements. A null source list throws.
            var res = new List<ParentClass>();

            foreach (var element in srcList)
            {
                res.Add(element);
            }
            return res;
        }

        /// <summary>
        /// Ritorna la stessa lista indicata ricasting degli elementi
        /// </summary>
        /// <typeparam name="ParentClass"></typeparam>
        /// <typeparam name="SubClass"></typeparam>
        /// <param name="srcList"></param>
        /// <returns></returns>
        public static List<SubClass> ToSubClass<ParentClass, SubClass>(List<ParentClass> srcList)
            where ParentClass : class
            where SubClass : ParentClass
        {
            var res = new List<SubClass>();

            foreach (var element in srcList)
            {
                // Each element is cast. One that is not a SubClass throws InvalidCastException,
                // while null elements pass through.
                res.Add((SubClass)element);
            }
            return res;
        }

        /// <summary>
        /// Ritorna l'elemento dell'indice dalla collection o il valore di default
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <param name="index"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T SafeGetByIndex<T>(IList coll, int index, T defaultValue)
        {
            if (coll == null) return defaultValue;
            // A null list or an out-of-range index returns the default without throwing. An
            // element of the wrong type still throws on the cast, as does a null element when T is
            // a value type.
            if (index < 0 || index >= coll.Count) return defaultValue;

            return (T)coll[index];
        }

        /// <summary>
        /// Ritorna una stringa che contiene tutti gli elementi della lista serializzati per la stampa
        /// </summary>
        /// <param name="list"></param>
        /// <param name="splitter"></param>
        /// <returns></returns>
        public static String ToDelimetedString(IEnumerable list, char splitter)
        {
            return Due_CollectionUtils.ToDelimetedString(list, splitter.ToString());
        }

        /// <summary>
        /// Ritorna una stringa che contiene tutti gli elementi della lista serializzati per la stampa
        /// </summary>
        /// <param name="list"></param>
        /// <param name="splitter"></param>
        /// <returns></returns>
        /// <seealso cref="Due.Utils.Due_CsvProducer"/>
        public static String ToDelimetedString(IEnumerable list, String splitter)
        {
            // A null splitter throws, but a null list returns an empty string.
            if (splitter == null)
                throw new ArgumentNullException("splitter", "Cannot use a null splitter");

            if (list == null) return string.Empty;

            var sb = new StringBuilder();
            foreach (Object obj in list)
            {
                // Each element is rendered by Due_StringUtils.ToString with an empty fallback, and
                // a splitter follows every element.
                sb.Append(Due_StringUtils.ToString(obj, string.Empty));

                //add the splitter last
                sb.Append(splitter);
            }

            // The final splitter is trimmed: {1,2,3} with "," builds "1,2,3," and returns "1,2,3".
            // An empty list returns "".
            String res = sb.ToString();
            //all the splitter last, if I don't trim, String.Split will set a cell value to ''
            if (res.EndsWith(splitter))
                res = res.Substring(0, res.Length - splitter.Length);

            return res;
        }

        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="list"></param>
        /// <param name="configurationData"></param>
        public static void InitializeFromKeyValuePairsInCSV<TKey, TValue>(SortedList<TKey, TValue> list, String configurationData)
        {
            if (configurationData == null)
                throw new ArgumentNullException("configurationData", "Cannot initialize using a null configuration data string");

            //configurationData="category_api=Photos;...."

            //Split the couples
            String[] couples = configurationData.Trim().Split(new char[] { DEFAULT_CSV_SPLITTER }, StringSplitOptions.RemoveEmptyEntries);

            // A duplicate key makes list.Add throw after the earlier pairs have already been
            // added.
            foreach (String couple in couples)
            {
                //Split the couple category key and category Id
                //ex. area_api=60, area_flikr=65 ...
                var tokens = couple.Split('=');
                // Each pair needs exactly one '=', so neither key nor value may contain '='.
                if (tokens == null || tokens.Length != 2)
                    throw new InvalidOperationException("Cannot get the correct number of tokens from the mapping '" + couple + "'");

                //Convert from string to the desired type
                var key = (TKey)Convert.ChangeType(tokens[0].Trim(), typeof(TKey), null);
                var value = (TValue)Convert.ChangeType(tokens[1].Trim(), typeof(TValue), null);

                //Add them to the list 
                list.Add(key, value);
            }
        }

        /// <summary>
        /// Ritorna un vettore di elementi i cui valori sono splittati in base a una stringa di splitter
        /// </summary>
        /// <param name="csvValuesString"></param>
        /// <param name="splitter"></param>
        public static T[] ToListFromCsv<T>(string csvValuesString, string splitter)
        {
            // Null or empty input returns an empty array before the splitter is validated.
            if (string.IsNullOrEmpty(csvValuesString))
                return new T[] { };
            if (string.IsNullOrEmpty(splitter))
                throw new ArgumentException("Cannot use a null or empty splitter", "splitter");

            //Split the values to convert the string into an array of references
            var strList = csvValuesString.Split(new string[] { splitter }, StringSplitOptions.RemoveEmptyEntries);

            var res = new List<T>();

            foreach (var value in strList)
            {
                // Each piece is converted by ExecuteConvert, with default(T) passed as the
                // fallback.
                res.Add(Due_ReflectionUtils.ExecuteConvert(value, default(T)));
            }

            return res.ToArray();
        }

        /// <summary>
        /// Ritorna un vettore di elementi i cui valori sono splittati in base alla stringa
        /// <see cref="Due_CollectionUtils.DEFAULT_CSV_SPLITTER"/>
        /// </summary>
        /// <param name="csvValuesString"></param>
        public static T[] ToListFromCsv<T>(string csvValuesString)
        {
            // Uses the default ';' splitter, not the RFC4180 ','.
            return Due_CollectionUtils.ToListFromCsv<T>(csvValuesString, Due_CollectionUtils.DEFAULT_CSV_SPLITTER.ToString());
        }


        /// <summary>
        /// Estensione che restituisce <code>true</code> le lista non è nulla e ha almeno un elemento
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool HasElements(IList list)
        {
            // A null list and an empty list both give false.
            if (list == null) return false;
            if (list.Count == 0) return false;

            return true;
        }
    }
}
