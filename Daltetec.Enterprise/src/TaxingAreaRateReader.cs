using System;
using System.IO;
using Daltetec.Enterprise.Model;

namespace Daltetec.Enterprise
{
    /// <summary>
    /// The Tax Area Rate (TAR) master file contains the service provider information for 
    /// all participating service providers transmitted by the Pooling Administrator.
    /// </summary>
    public class TaxingAreaRateReader : StreamReader
    {
        private const string HeaderMark = "00000000000000000";
        private const string TrailerMark = "999999999999999999999";

        private const string EmptyStartDate = "00000000";
        private const string EmptyEndDate = "99999999";

        public TaxingAreaRateReader(Stream stream) : base(stream) { }

        /// <summary>
        /// Parses the stream line by line, returning each singular TaxingAreaRate record 
        /// parsed from the line.
        /// </summary>
        /// <returns>
        /// A single tax area rate record parsed from a line in the stream, reading until EOF.
        /// </returns>
        public TaxingAreaRate Read()
        {
            var line = ReadLine();
            // Only one header line is skipped; a header that is not the first line is still
            // detected and skipped here.
            if (line != null && line.StartsWith(HeaderMark)) 
                line = ReadLine();
            // A null or empty line or the trailer marker ends the record stream, so the reader
            // returns null from then on.
            if (string.IsNullOrEmpty(line) || line.StartsWith(TrailerMark))
                return null;
            return Parse(line);
        }

        /// <summary>
        /// Validates that the stream is a valid Tax and Routing Data Exchange Format file.
        /// Validation tests whether or not the specified stream is a valid .TAR file 
        /// and, in doing so, resets the stream position pointer back to the beginning of the stream upon exit.
        /// </summary>
        /// <returns>
        /// True if the stream is positioned at the beginning of a valid TAR file; 
        /// otherwise, false.
        /// </returns>
        public bool Validate()
        {
            var line = ReadLine();
            if (string.IsNullOrEmpty(line) || !line.Contains(HeaderMark))
                return false;

            // If the stream type does not support seeking we can't check the trailer marker.
            // Just return true and let the caller have at it.
            if (!BaseStream.CanSeek)
                return true;

            // Since OSIX/ORIC TARs have huge header records we must read each character from the
            // stream in reverse, starting at the end looking for the trailer '99999999...' marker.
            var trailer = "";
            // Reads up to the last 50 bytes backwards, one byte at a time, so the trailer string
            // is built in reverse order; the marker is all nines, so the order does not matter.
            for (int i = 1; i <= Math.Min(50, BaseStream.Length); i++)
            {
                BaseStream.Seek(-i, SeekOrigin.End);
                trailer += Convert.ToChar(BaseStream.ReadByte());
            }

            // The marker must sit within the final 50 bytes; trailing padding longer than that
            // makes validation fail.
            if (!trailer.Contains(TrailerMark))
                return false;

            // Once we have validated the TAR, seek back to the beginning of the stream.
            BaseStream.Seek(0, SeekOrigin.Begin);
            // Seeking BaseStream alone leaves the reader's buffer holding the header line, so it
            // must be discarded or Read would skip data.
            DiscardBufferedData();
            return true;
        }

        /// <summary>
        /// Parses a tax and routing exchange format (.tar) file format line.
        /// </summary>
        /// <param name="line">One line in the file being read from the stream.</param>
        /// <returns>A valid TaxingAreaRate object parsed from a .TAR file.</returns>
        private static TaxingAreaRate Parse(string line)
        {
            // Fixed-width layout: record fields end at column 37, so a shorter line throws
            // ArgumentOutOfRangeException.
            return new TaxingAreaRate
            {
                Npa = line.Substring(0, 3),
                Nxx = line.Substring(3, 3),
                LowLine = line.Substring(6, 4),
                HighLine = line.Substring(10, 4),
                Code = line.Substring(14, 3),
                CompanyCode = line.Substring(17, 4),
                Start = ParseDate(line.Substring(21, 8)),
                End = ParseDate(line.Substring(29, 8))
            };
        }

        private static DateTime? ParseDate(string value)
        {
            // All-zero start and all-nine end dates mean an open range and become null.
            if (value == EmptyStartDate || value == EmptyEndDate)
                return null;

            // Dates are yyyyMMdd, e.g. "20240115" gives year 2024, month 1, day 15; non-digits
            // throw FormatException.
            var year = int.Parse(value.Substring(0, 4));
            var month = int.Parse(value.Substring(4, 2));
            var day = int.Parse(value.Substring(6, 2));
            return new DateTime(year, month, day).Date;
        }
    }
}
