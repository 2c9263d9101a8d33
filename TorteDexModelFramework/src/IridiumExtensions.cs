using MathNet.Numerics.Distributions;

namespace TorteDex.IridiumExtensions
{
    public static class NormalDistributionExtensions
    {
        /// <summary>
        /// The log of the normal density with the given mean and standard deviation at x.
        /// </summary>
        public static double LogProbabilityDensity(this double x, double mean, double sigma)
        {
            return Normal.PDFLn(mean, sigma, x);
        }
    }
}
