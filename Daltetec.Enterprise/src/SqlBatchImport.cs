/*
 * Sends each row batch to SQL Server through a bulk copy object that the caller builds and
 * configures, including its destination.
 */
using System.Data;
using System.Data.SqlClient;

namespace Daltetec.Enterprise
{
    public class SqlBatchImport : IBatchImport
    {
        private readonly SqlBulkCopy bulkCopy;

        public SqlBatchImport(SqlBulkCopy bulkCopy)
        {
            this.bulkCopy = bulkCopy;
        }

        public void Write(DataRow[] rows)
        {
            bulkCopy.WriteToServer(rows);
        }
    }
}
