/*
 * Defines a typed DataSet with one table, Symbols, holding two string columns, Symbol and
 * Description. The table overrides GetRowType and NewRowFromBuilder, so every row it creates is a
 * SymbolsRow. SymbolsRow.Description reads its value through the owning table's DescriptionColumn.
 */
using System;
using System.Data;

namespace SymbolLookup
{
    // The control's typed DataSet: one table, Symbols, of option symbols and their descriptions.
    public class DataSet1 : DataSet
    {
        public DataSet1()
        {
            Symbols = new SymbolsDataTable();
            Tables.Add(Symbols);
        }

        public SymbolsDataTable Symbols { get; }

        public class SymbolsDataTable : DataTable
        {
            public SymbolsDataTable() : base("Symbols")
            {
                SymbolColumn = Columns.Add("Symbol", typeof(string));
                DescriptionColumn = Columns.Add("Description", typeof(string));
            }

            public DataColumn SymbolColumn { get; }
            public DataColumn DescriptionColumn { get; }

            protected override Type GetRowType()
            {
                return typeof(SymbolsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SymbolsRow(builder);
            }
        }

        public class SymbolsRow : DataRow
        {
            internal SymbolsRow(DataRowBuilder builder) : base(builder) { }

            public string Description
            {
                // The string cast throws InvalidCastException when the row holds DBNull here, for
                // example for a row added without a description.
                get { return (string)this[((SymbolsDataTable)Table).DescriptionColumn]; }
            }
        }
    }
}
