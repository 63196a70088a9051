// Stands in for the BelveNex host: a dataset, the table a step hands to later steps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveNex.Plugins.Types
{
    public class DataSet
    {
        public DataSet(string[] columns)
        {
            Columns = columns;
            Rows = new List<string[]>();
        }

        public string[] Columns { get; private set; }

        /// <summary>
        /// Each row holds one text value a column, in the columns' order.
        /// </summary>
        public List<string[]> Rows { get; private set; }

        public string[] CreateRow(object[] values)
        {
            return values.Select(v => Convert.ToString(v)).ToArray();
        }

        public void AddRow(params object[] values)
        {
            Rows.Add(CreateRow(values));
        }
    }
}
