/*
 * Reads tax area rate records from a stream, turns each one into a data row and passes the rows to
 * a batch writer in groups of batchSize. The stream must pass header and trailer validation first.
 */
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
            var rows = new List<DataRow>();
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
                    rows.Add(taxData.ToDataRow());

                    if (rows.Count == batchSize)
                    {
                        batchImport.Write(rows.ToArray());
                        rows.Clear();
                    }
                }
            }

            // Sends the leftover rows after the reader is disposed; this array may be empty, and
            // with a batchSize of 0 every row is sent here.
            batchImport.Write(rows.ToArray());
        }
    }
}
