using System;
using System.Collections.Generic;

namespace TorteDex.ModelFramework.Data
{
    /// <summary>
    /// A series of values, each with its time stamp.
    /// </summary>
    [Serializable]
    public class TimeSeries
    {
        private readonly List<DateTime> timeStamps = new List<DateTime>();
        private readonly List<double> values = new List<double>();

        public string Title { get; set; }

        public string Description { get; set; }

        public int Count { get { return values.Count; } }

        public double this[int index] { get { return values[index]; } }

        public DateTime TimeStamp(int index)
        {
            return timeStamps[index];
        }

        public void Add(DateTime timeStamp, double value)
        {
            Add(timeStamp, value, false);
        }

        /// <summary>
        /// Adds a point; with keepSorted false it is appended, with true it goes in its place in
        /// time order (after any points with the same time stamp).
        /// </summary>
        public void Add(DateTime timeStamp, double value, bool keepSorted)
        {
            int index = Count;
            if (keepSorted)
                while (index > 0 && timeStamps[index - 1] > timeStamp) index--;
            timeStamps.Insert(index, timeStamp);
            values.Insert(index, value);
        }

        public double SampleMean()
        {
            double sum = 0.0;
            foreach (double v in values) sum += v;
            return sum / Count;
        }

        /// <summary>
        /// The sample variance, with divisor Count - 1.
        /// </summary>
        public double SampleVariance()
        {
            double mean = SampleMean(), sum = 0.0;
            foreach (double v in values) sum += (v - mean) * (v - mean);
            return sum / (Count - 1);
        }
    }
}
