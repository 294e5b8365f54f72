using System;
using System.Collections.Generic;
using System.Text;

namespace Due.Utils
{
    /// <summary>
    /// Elenco di messaggi su due colonne (titolo e descrizione) ordinato per titolo: la riga di un titolo
    /// nuovo nasce alla prima lettura.
    /// </summary>
    public class Due_TwoColumnMessageListSortedByTitle
    {
        private readonly SortedDictionary<string, Due_TwoColumnMessage> _rows =
            new SortedDictionary<string, Due_TwoColumnMessage>(StringComparer.CurrentCultureIgnoreCase);

        public Due_TwoColumnMessage this[string title]
        {
            get
            {
                Due_TwoColumnMessage row;
                if (!_rows.TryGetValue(title, out row))
                {
                    row = new Due_TwoColumnMessage(title);
                    _rows.Add(title, row);
                }
                return row;
            }
        }

        /// <summary>
        /// Una riga per messaggio: il titolo allineato alla colonna più larga, poi la descrizione.
        /// </summary>
        public override string ToString()
        {
            int width = 0;
            foreach (string title in _rows.Keys)
            {
                width = Math.Max(width, title.Length);
            }
            StringBuilder sb = new StringBuilder();
            foreach (Due_TwoColumnMessage row in _rows.Values)
            {
                sb.AppendLine(row.Title.PadRight(width) + "  " + row.Description);
            }
            return sb.ToString();
        }

        public class Due_TwoColumnMessage
        {
            public Due_TwoColumnMessage(string title)
            {
                Title = title;
            }

            public string Title { get; private set; }
            public string Description { get; set; }
        }
    }
}
