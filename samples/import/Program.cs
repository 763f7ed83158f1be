// Example: reads a TAR master file in batches with TaxingAreaRateImport into a DataTable, then
// exports its rows with SqliteExport into a SQLite file.
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Daltetec.Enterprise;
using Daltetec.Enterprise.Model;

namespace Import
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var table = new TaxingAreaRate().ToDataRow().Table.Clone();
            var import = new DataTableImport(table);
            using (var stream = File.OpenRead(args[0]))
                new TaxingAreaRateImport().Import(stream, 2, import);
            Console.WriteLine("Read {0} rows from {1} in {2} batches.", table.Rows.Count, args[0], import.Batches);

            using (var connection = new SQLiteConnection("Data Source=" + args[1]))
            {
                connection.Open();
                SqliteExport.Export(table.CreateDataReader(), connection, "TaxingAreaRate");
                var count = new SQLiteCommand("SELECT COUNT(*) FROM TaxingAreaRate", connection).ExecuteScalar();
                Console.WriteLine("Table TaxingAreaRate in {0} holds {1} rows.", args[1], count);
            }
        }

        /// <summary>
        /// Adds the rows of each batch to a DataTable.
        /// </summary>
        private class DataTableImport : IBatchImport
        {
            private readonly DataTable table;

            public DataTableImport(DataTable table)
            {
                this.table = table;
            }

            public int Batches { get; private set; }

            public void Write(DataRow[] rows)
            {
                Batches++;
                foreach (var row in rows)
                    table.Rows.Add(row.ItemArray);
            }
        }
    }
}
