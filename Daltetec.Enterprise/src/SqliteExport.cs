/*
 * Copies every row of a data reader into a SQLite table over a connection that is already open. It
 * first creates the table, if it is absent, with one TEXT column per reader column. It then turns
 * each row into an INSERT statement and appends the statements to one command text. That text runs
 * every 2000 rows and once more at the end.
 */
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace Daltetec.Enterprise
{
    public class SqliteExport
    {
        private const int BufferSize = 2000;

        public static void Export(IDataReader reader, SQLiteConnection connection, string table)
        {
            if (connection.State != ConnectionState.Open)
                throw new System.ArgumentException("Connection must be in an Open state.", "connection");

            // The table is created before any row is read, so the inserts have a target; a table
            // that already exists is left as it is.
            CreateTable(reader.GetSchemaTable(), connection, table);

            var rowCount = 0;
            var inserts = new StringBuilder();
            while (reader.Read())
            {
                inserts.AppendLine(GenerateInsertStatement(reader.GetSchemaTable(), reader, table));
                rowCount++;

                // Every BufferSize rows the collected inserts are executed and the buffer is reset.
                if (rowCount == BufferSize)
                {
                    InsertRows(connection, inserts);
                    rowCount = 0;
                    inserts.Clear();
                }
            }
            // Runs whatever is left after the loop; with 4500 rows, two batches of 2000 ran inside
            // the loop and this call runs the last 500.
            InsertRows(connection, inserts);
        }

        private static void InsertRows(SQLiteConnection connection, StringBuilder inserts)
        {
            using (var command = new SQLiteCommand(inserts.ToString(), connection))
                command.ExecuteNonQuery();
        }

        private static string GenerateInsertStatement(DataTable schema, IDataRecord record, string table)
        {
            var insert = new StringBuilder();
            insert.AppendFormat("INSERT INTO {0} VALUES (", table);
            for (var i = 0; i < schema.Rows.Count; ++i)
            {
                // Values are looked up by column name in schema order, which matches the column
                // order used for the created table.
                var column = record[schema.Rows[i]["ColumnName"].ToString()];
                // Every value is written as a quoted text literal with its single quotes doubled,
                // so it's becomes 'it''s'.
                insert.AppendFormat("'{0}'", column.ToString().Replace("'", "''"));
                if (i < schema.Rows.Count - 1) insert.Append(",");
            }
            insert.Append(");");
            return insert.ToString();
        }

        private static void CreateTable(DataTable schema, SQLiteConnection connection, string table)
        {
            using (var command = new SQLiteCommand(GenerateCreateStatement(schema, table), connection))
                command.ExecuteNonQuery();
        }

        private static string GenerateCreateStatement(DataTable schema, string table)
        {
            var create = new StringBuilder();
            create.AppendFormat("CREATE TABLE IF NOT EXISTS {0} (", table);
            for (var i = 0; i < schema.Rows.Count; ++i)
            {
                create.AppendFormat("\"{0}\" TEXT", schema.Rows[i]["ColumnName"]);
                if (i < schema.Rows.Count - 1) create.Append(",");
                create.AppendLine();
            }
            create.AppendLine(");");
            return create.ToString();
        }
    }
}
