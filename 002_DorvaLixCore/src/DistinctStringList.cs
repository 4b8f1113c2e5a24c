using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DorvaLix.Core
{
    /// <summary>
    /// Represents a Distinct String List.
    /// </summary>
    [Serializable]
    public class DistinctStringList : List<string>
    {
        public DistinctStringList() : base()
        {
            CaseSensitive = false;
            AllowBlanks = true;
        }
        
        /// <summary>
        /// Determines whether duplicate values are compared case sensitively.
        /// </summary>
        public bool CaseSensitive { get; set; }

        /// <summary>
        /// Determines whether blank values are allowed to be added in a string list.
        /// </summary>
        public bool AllowBlanks { get; set; }

        /// <summary>
        /// new hides List.Add, so code calling through a List&lt;string&gt; or IList reference
        /// skips these checks.
        /// </summary>
        public new void Add(string item)
        {
            if (String.IsNullOrWhiteSpace(item) && !AllowBlanks)
                return;
            // Duplicate check: case-insensitive by default, so adding "abc" after "ABC" is
            // ignored; the scan is linear per item.
            if (this.Contains(item, CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase) )
                return;
            
            base.Add(item);
        }

        /// <summary>
        /// AddRange has no new, so it hides List.AddRange with a compiler warning; a
        /// List&lt;string&gt; reference calls the unchecked base version.
        /// </summary>
        public void AddRange(IEnumerable<string> collection)
        {
            if (collection == null)
                return;

            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public void CopyFrom(IList<string> source)
        {
            Clear();
            if (source != null)
            {
                foreach (var item in source)
                {
                    Add(item);
                }
            }
        }

        public void PopulateFromDelimitedString(string values, char delimiter = ',', bool clearList = true)
        {
            if (clearList)
                Clear();

            if (String.IsNullOrWhiteSpace(values))
                return;

            // Pieces are not trimmed, so "a, b" stores "a" and " b".
            var items = values.Split(delimiter);
            foreach (var item in items)
            {
                Add(item);
            }
        }


        /// <summary>
        /// Converts the List object into a comma delimited (by Default) String.
        /// </summary>
        /// <returns></returns>
        public string ToStringDelimited(string delimiter = ", ")
        {
            var sb = new StringBuilder();

            foreach (var item in this)
            {
                // AppendToken puts the delimiter only between items, going by its use for error
                // messages.
                sb.AppendToken(item, delimiter);                    
            }

            return sb.ToString();
        }
    }
}
