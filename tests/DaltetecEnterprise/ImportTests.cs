/*
 * Tests TaxingAreaRateImport reading fixed-width TAR text in batches, and also SqliteExport and
 * the name helpers. The test class itself is the IBatchImport sink: Import hands it each batch,
 * Write keeps that batch in batches, and the assertions inspect what was handed on. xUnit creates
 * a new instance for every test, so batches always starts out empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Daltetec.Enterprise;
using Daltetec.Enterprise.Extensions;
using Xunit;

namespace Refix.Tests.DaltetecEnterprise
{
    public class ImportTests : IBatchImport
    {
        /// <summary>
        /// An all-zero header and an all-nine trailer frame the records; Tar joins the lines with
        /// \n and ends with one.
        /// </summary>
        private const string Header = "0000000000000000000000000000000000000";
        private const string Trailer = "9999999999999999999999999999999999999";
        private static readonly string[] Records =
        {
            "2015550000499900112340000000099999999",
            "2015555000999900212342024011599999999",
            "2125550000999900356782019070120251231",
        };

        private readonly List<DataRow[]> batches = new List<DataRow[]>();

        /// <summary>
        /// Explicit implementation keeps Write off the class's public members while Import can
        /// still call it.
        /// </summary>
        void IBatchImport.Write(DataRow[] rows)
        {
            batches.Add(rows);
        }

        [Fact]
        public void ImportHandsOnTheRecordsInBatchesTheRestLast()
        {
            // A batch size of 2 and three records give a full batch of 2 followed by the remaining
            // 1.
            Import(new MemoryStream(Tar(Header, Records, Trailer)), 2);

            Assert.Equal(new[] { 2, 1 }, batches.Select(b => b.Length));
            var rows = batches.SelectMany(b => b).ToList();
            Assert.Equal(new[] { "Npa", "Nxx", "LowLine", "HighLine", "Code", "CompanyCode", "Start", "End" },
                rows[0].Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "201", "555", "5000", "9999", "002", "1234" }, rows[1].ItemArray.Take(6));
            // Start and End come back as strings that DateTime.Parse reads, and an open date comes
            // back as DBNull.
            Assert.Equal(new DateTime(2024, 1, 15), DateTime.Parse((string)rows[1]["Start"]));
            Assert.Equal(new DateTime(2025, 12, 31), DateTime.Parse((string)rows[2]["End"]));
            // 00000000 and 99999999 are open dates.
            Assert.Equal(DBNull.Value, rows[0]["Start"]);
            Assert.Equal(DBNull.Value, rows[1]["End"]);
        }

        [Fact]
        public void ImportRefusesAStreamWithoutHeaderOrTrailerAndFindsNoRecordsBetweenThem()
        {
            // A missing header and a missing trailer each throw; with no records between them
            // Write is still called once, with an empty batch.
            Assert.Throws<InvalidOperationException>(() => Import(new MemoryStream(Tar(null, Records, Trailer)), 2));
            Assert.Throws<InvalidOperationException>(() => Import(new MemoryStream(Tar(Header, Records, null)), 2));

            Import(new MemoryStream(Tar(Header, new string[0], Trailer)), 2);
            Assert.Empty(batches.Single());
        }

        [Fact]
        public void ImportReadsAStreamThatCannotSeekWithoutLookingForTheTrailer()
        {
            // A stream without seeking and without a trailer is still read, and with batch size 0
            // all three records arrive in a single batch.
            Import(new ForwardOnlyStream(Tar(Header, Records, null)), 0);

            Assert.Equal(3, batches.Single().Length);
        }

        [Fact]
        public void ExportWritesEveryRowOfAReaderAsTextIntoAnOpenConnection()
        {
            // 2001 rows, 0 to 2000, with an apostrophe in every name, so the export has to get
            // quoted text through intact across that many rows.
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Number", typeof(int));
            for (var i = 0; i <= 2000; i++)
                table.Rows.Add("O'Neil " + i, i);

            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                // Export refuses a connection that is not yet open.
                Assert.Throws<ArgumentException>(() => SqliteExport.Export(table.CreateDataReader(), connection, "Names"));

                connection.Open();
                SqliteExport.Export(table.CreateDataReader(), connection, "Names");
                Assert.Equal(2001L, Scalar(connection, "SELECT COUNT(*) FROM Names"));
                Assert.Equal("O'Neil 2000", Scalar(connection, "SELECT Name FROM Names WHERE Number = '2000'"));
                // The int column is stored as SQLite text, which is why the WHERE above compares
                // Number with '2000'.
                Assert.Equal("text", Scalar(connection, "SELECT typeof(Number) FROM Names LIMIT 1"));
            }
        }

        [Fact]
        public void NamesTurnIntoCamelCaseAndWords()
        {
            Assert.Equal("taxRate", "TaxRate".ToCamelCase());
            // An empty name stays empty.
            Assert.Equal("", "".ToCamelCase());
            Assert.Equal("Low Line Rate", "LowLineRate".ToHumanReadable());
        }

        private void Import(Stream stream, int batchSize)
        {
            new TaxingAreaRateImport().Import(stream, batchSize, this);
        }

        private static byte[] Tar(string header, string[] records, string trailer)
        {
            // A null header or trailer is left out, which builds the streams that lack them.
            var lines = new[] { header }.Concat(records).Concat(new[] { trailer }).Where(l => l != null);
            return Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n");
        }

        private static object Scalar(SQLiteConnection connection, string sql)
        {
            return new SQLiteCommand(sql, connection).ExecuteScalar();
        }

        /// <summary>
        /// A MemoryStream that says it cannot seek, so Import has to read it forward only.
        /// </summary>
        private class ForwardOnlyStream : MemoryStream
        {
            public ForwardOnlyStream(byte[] buffer) : base(buffer) { }

            public override bool CanSeek
            {
                get { return false; }
            }
        }
    }
}
