/*
 * Holds one tax-area code for a span of line numbers within an Npa and Nxx prefix pair, optionally
 * bounded by start and end dates, and can copy its values into a standalone data row.
 */
using System;
using System.Data;
using Castle.ActiveRecord;

namespace Daltetec.Enterprise.Model
{
    [ActiveRecord]
    public class TaxingAreaRate
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Property(SqlType = "varchar(3)")]
        public string Npa { get; set; }
        [Property(SqlType = "varchar(3)")]
        public string Nxx { get; set; }
        [Property(SqlType = "varchar(4)")]
        public string LowLine { get; set; }
        [Property(SqlType = "varchar(4)")]
        public string HighLine { get; set; }
        [Property(SqlType = "varchar(3)")]
        public string Code { get; set; }
        [Property()]
        public string CompanyCode { get; set; }
        [Property()]
        public DateTime? Start{ get; set; }
        /// <summary>
        /// The column name is bracket-quoted because End is a reserved word in SQL.
        /// </summary>
        [Property(Column = "[End]")]
        public DateTime? End { get; set; }

        public DataRow ToDataRow()
        {
            // Each call builds its own one-off table, so the returned row is detached and never
            // added to that table's rows.
            DataTable table = new DataTable();
            table.Columns.AddRange(new DataColumn[] { new DataColumn("Npa"), new DataColumn("Nxx"),  new DataColumn("LowLine"), 
                new DataColumn("HighLine"), new DataColumn("Code"), new DataColumn("CompanyCode"), 
                new DataColumn("Start"), new DataColumn("End")});
            DataRow row = table.NewRow();
            // Values must stay in the same order as the columns declared above, since ItemArray
            // assigns by position.
            row.ItemArray = new object[] { Npa, Nxx, LowLine, HighLine, Code, CompanyCode, Start, End };
            return row;
        }

    }
}
