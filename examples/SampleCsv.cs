/*
 * Builds a TimeSeries from a text file. The series is titled after the file name without its
 * extension and gets one point for each line that splits into exactly two comma fields.
 */
using System;
using System.Globalization;
using System.IO;
using TorteDex.ModelFramework.Data;

namespace Examples
{
    public static class SampleCsv
    {
        /// <summary>
        /// Reads a series from a CSV file of one "yyyy-MM-dd,value" a line.
        /// </summary>
        public static TimeSeries Read(string path)
        {
            TimeSeries series = new TimeSeries { Title = Path.GetFileNameWithoutExtension(path) };
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split(',');
                // Other lines, such as blank ones, are skipped. A bad date or number on a
                // two-field line throws and ends the read.
                if (fields.Length == 2)
                    series.Add(DateTime.ParseExact(fields[0].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture), double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            return series;
        }
    }
}
