// Stand-in for the old Math.NET (Iridium) distributions and random source, which no registry serves.
// Each hands its work on to MathNet.Numerics: Normal for the densities and draws, Palf for the generator.
using System;
using MathNet.Numerics.Random;

namespace MathNet.Numerics.Distributions
{
    public class NormalDistribution
    {
        private readonly double mean;
        private readonly double sigma;

        public NormalDistribution(double mean, double sigma)
        {
            this.mean = mean;
            this.sigma = sigma;
        }

        public double ProbabilityDensity(double x)
        {
            return Normal.PDF(mean, sigma, x);
        }
    }

    /// <summary>The standard normal distribution, drawn from the given random source.</summary>
    public class StandardDistribution
    {
        private readonly System.Random source;

        public StandardDistribution(System.Random source)
        {
            this.source = source;
        }

        public double NextDouble()
        {
            return Normal.Sample(source, 0.0, 1.0);
        }
    }
}

namespace MathNet.Numerics.RandomSources
{
    /// <summary>Additive lagged Fibonacci generator; MathNet.Numerics' Palf is that generator.</summary>
    public class AdditiveLaggedFibonacciRandomSource : Palf
    {
        public AdditiveLaggedFibonacciRandomSource(int seed) : base(seed) { }
    }
}
