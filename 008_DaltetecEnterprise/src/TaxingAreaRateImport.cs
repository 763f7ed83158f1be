using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Daltetec.Enterprise.Model;

namespace Daltetec.Enterprise
{
    public class TaxingAreaRateImport
    {
        public void Import(Stream stream, int batchSize, IBatchImport batchImport)
        {
            var dataTable = new List<DataRow>();
            using (var tarReader = new TaxingAreaRateReader(stream))
            {
                if (!tarReader.Validate())
                    throw new InvalidOperationException("Stream is not a valid TAR master file.");

                TaxingAreaRate taxData;
                while (true)
                {
                    taxData = tarReader.Read();
                    if (taxData == null)
                        break;
                    dataTable.Add(taxData.ToDataRow());

                    // Batches are flushed when exactly batchSize rows have accumulated; a
                    // batchSize of zero or less never matches, so every row waits for the final
                    // write.
                    if (dataTable.Count == batchSize)
                    {
                        batchImport.Write(dataTable.ToArray());
                        dataTable.Clear();
                    }
                }
            }

            // Flushes the remaining rows after the reader is disposed; this can be an empty array
            // when the row count is an exact multiple of batchSize.
            batchImport.Write(dataTable.ToArray());
        }
    }
}
