/*
 * Receives one batch of data rows to write to a store.
 */
using System.Data;

namespace Daltetec.Enterprise
{
    public interface IBatchImport
    {
        void Write(DataRow[] rows);
    }
}
