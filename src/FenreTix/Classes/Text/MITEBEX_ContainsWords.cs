using System;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// A base abstract type that resambles same logic of Predicate, but which tests for the content of the elements instead of the elements themselves
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class MITEBEX_ContainsWords<T>
    {
        private string[] _words;
        private MITEBEX_MatchOperator _matchOp;
        private static readonly string[] _splitStrings = new string[] { " " };

        public MITEBEX_ContainsWords(string[] words, MITEBEX_MatchOperator matchOperator)
        {
            // The caller's array itself is stored, not a copy.
            this._words = words;
            MITEBEX_Utils.SafeTrim(this._words);

            this._matchOp = matchOperator;
        }

        public MITEBEX_ContainsWords(string words, MITEBEX_MatchOperator matchOperator)
        {
            // Splits on the space character only. Runs of spaces produce no empty words.
            this._words = MITEBEX_Utils.SafeCastToString(words).Split(_splitStrings, StringSplitOptions.RemoveEmptyEntries);
            MITEBEX_Utils.SafeTrim(this._words);

            this._matchOp = matchOperator;
        }

        /// <summary>
        /// Gets or sets the words
        /// </summary>
        public string[] Words
        {
            get { return this._words; }
            // Words set here skip the trimming done by the constructors.
            set { this._words = value; }
        }

        /// <summary>
        /// Gets the operator used to search the words
        /// </summary>
        public MITEBEX_MatchOperator MatchOperator
        {
            get { return this._matchOp; }
        }

        /// <summary>
        /// Implement this method to use variuos string and convert them in a element of the desired Type
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public abstract string GetStringContentFromTargetObject(T s);

        /// <summary>
        /// The delegate that reseambles the Predicate behavior
        /// </summary>
        public Predicate<T> Match
        {
            get
            {
                return IsMatch;
            }
        }

        /// <summary>
        /// Words match as case-insensitive substrings, so "cat" matches "Concatenate". An empty
        /// word list matches nothing, even for NOT. A single "*" matches everything without reading
        /// the target.
        /// </summary>
        private bool IsMatch(T s)
        {
            if (this._words.Length == 0)
                return false;

            if (this._words.Length == 1 && this._words[0] == "*")
                return true;

            // This must not return null once reached, since IndexOf is called on the result.
            string target = GetStringContentFromTargetObject(s);

            int matches = 0;
            // A duplicate word is counted each time it appears, so AND still needs every entry to
            // be found.
            int matchesAgainstCriterias = this._words.Length;

            foreach (string word in this._words)
                if (target.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    ++matches;

            switch (this._matchOp)
            {
                case MITEBEX_MatchOperator.AND:
                    return matches == matchesAgainstCriterias;
                case MITEBEX_MatchOperator.OR:
                    return matches > 0;
                case MITEBEX_MatchOperator.NOT:
                    return matches == 0;
                // Any other operator value matches nothing.
                default:
                    return false;
            }
        }
    }
}
