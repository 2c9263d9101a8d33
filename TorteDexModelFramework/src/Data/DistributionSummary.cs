using System;
using MathNet.Numerics.Distributions;

namespace TorteDex.ModelFramework.Data
{
    /// <summary>
    /// Summarizes a predictive distribution by its mean, standard deviation and a table of
    /// quantiles at increasing probability levels.
    /// </summary>
    [Serializable]
    public class DistributionSummary
    {
        public double Mean { get; set; }

        public double StdDev { get; set; }

        public double[] Levels { get; private set; }

        public double[] Quantiles { get; private set; }

        /// <summary>
        /// Fills the quantiles of N(Mean, StdDev^2) at the levels step, 2 * step, ... below 1.
        /// </summary>
        public void FillGaussianQuantiles(double step)
        {
            int n = (int)Math.Ceiling(1.0 / step - 1e-9) - 1;
            Levels = new double[n];
            Quantiles = new double[n];
            for (int i = 0; i < n; i++)
            {
                Levels[i] = (i + 1) * step;
                Quantiles[i] = Normal.InvCDF(Mean, StdDev, Levels[i]);
            }
        }

        /// <summary>
        /// The mixture of this distribution and another with the given weights. Its quantiles, at
        /// this summary's levels, come from inverting the mixture's distribution function, which
        /// is taken from both quantile tables on numPoints points spanning them.
        /// </summary>
        public DistributionSummary MixWith(DistributionSummary other, double weight, double otherWeight, int numPoints)
        {
            double a = weight / (weight + otherWeight), b = otherWeight / (weight + otherWeight);
            DistributionSummary mix = new DistributionSummary();
            mix.Mean = a * Mean + b * other.Mean;
            double second = a * (StdDev * StdDev + Mean * Mean) + b * (other.StdDev * other.StdDev + other.Mean * other.Mean);
            mix.StdDev = Math.Sqrt(Math.Max(second - mix.Mean * mix.Mean, 0.0));

            double low = Math.Min(Quantiles[0], other.Quantiles[0]);
            double high = Math.Max(Quantiles[Quantiles.Length - 1], other.Quantiles[other.Quantiles.Length - 1]);
            double[] x = new double[numPoints];
            double[] cdf = new double[numPoints];
            for (int k = 0; k < numPoints; k++)
            {
                x[k] = low + (high - low) * k / (numPoints - 1);
                cdf[k] = a * CumulativeDistribution(x[k]) + b * other.CumulativeDistribution(x[k]);
            }

            mix.Levels = (double[])Levels.Clone();
            mix.Quantiles = new double[Levels.Length];
            for (int i = 0; i < Levels.Length; i++)
            {
                int k = 0;
                while (k < numPoints - 1 && cdf[k] < Levels[i]) k++;
                if (k == 0 || cdf[k] == cdf[k - 1])
                    mix.Quantiles[i] = x[k];
                else
                    mix.Quantiles[i] = x[k - 1] + (x[k] - x[k - 1]) * (Levels[i] - cdf[k - 1]) / (cdf[k] - cdf[k - 1]);
            }
            return mix;
        }

        /// <summary>
        /// The distribution function read off the quantile table by linear interpolation; 0 below
        /// the table and 1 above it.
        /// </summary>
        private double CumulativeDistribution(double x)
        {
            int last = Quantiles.Length - 1;
            if (x < Quantiles[0]) return 0.0;
            if (x > Quantiles[last]) return 1.0;
            int k = Array.BinarySearch(Quantiles, x);
            if (k >= 0) return Levels[k];
            k = ~k;
            return Levels[k - 1] + (Levels[k] - Levels[k - 1]) * (x - Quantiles[k - 1]) / (Quantiles[k] - Quantiles[k - 1]);
        }
    }
}
