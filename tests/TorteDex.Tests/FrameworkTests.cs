/*
 * Tests the switching AR model, TimeSeries and DistributionSummary against seeded simulations and
 * hand-worked numbers. Switching parameters run in this order: mean, sigma, the two regimes' Phi,
 * then the two staying probabilities. The fitting tests check which parameters follow from the
 * data rather than the search. The rest pin derived probabilities, validity rules, insertion
 * order, moments, quantiles and mixing.
 */
using System;
using System.Linq;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using TorteDex.ModelFramework.Data;
using TorteDex.ModelFramework.Models;
using Xunit;

namespace TorteDex.Tests
{
    public class FrameworkTests
    {
        /// <summary>Exposes the model's protected rules to the tests.</summary>
        class OpenSwitchingModel : SwitchingARMAModel
        {
            public Vector ToCube(Vector p) { return ParameterToCube(p); }
            public Vector FromCube(Vector c) { return CubeToParameter(c); }
            public bool IsValid(Vector p) { return CheckParameterValidity(p); }
        }

        /// <summary>A two-regime AR(1) series: mean 2, unit noise, Phi -0.5 and 0.8, staying probability 0.95.</summary>
        static TimeSeries SimulateSwitching(int n, int seed)
        {
            Random random = new Random(seed);
            TimeSeries series = new TimeSeries();
            int regime = 0;
            double previous = 0.0;
            for (int t = 0; t < n; t++)
            {
                // Switches regime with probability 0.05 per step, so each regime stays with 0.95.
                // The recursion runs on the deviation from the mean, and 2 is added only when
                // storing.
                if (random.NextDouble() > 0.95) regime = 1 - regime;
                previous = (regime == 0 ? -0.5 : 0.8) * previous + Normal.Sample(random, 0, 1);
                series.Add(new DateTime(2020, 1, 1).AddDays(t), previous + 2.0, false);
            }
            return series;
        }

        static Vector SwitchingParameters(double p11, double p22)
        {
            return new Vector(new double[] { 2.0, 1.0, -0.5, 0.8, p11, p22 });
        }

        [Fact]
        public void FitByMLERecoversBothRegimesAndDescribesThem()
        {
            TimeSeries series = SimulateSwitching(800, 7);
            SwitchingARMAModel model = new SwitchingARMAModel { Values = series };
            model.FitByMLE();
            Vector p = model.Parameters;

            Assert.InRange(p[2], -0.7, -0.3);
            Assert.InRange(p[3], 0.65, 0.95);
            // The mean and sigma are not searched: the mean equals the sample mean, and sigma is
            // sqrt(var × (1 − π1·Phi1² − (1 − π1)·Phi2²)), where π1 is MarginalP1.
            Assert.Equal(series.SampleMean(), p[0], 10);
            double pi1 = model.MarginalP1;
            Assert.Equal(Math.Sqrt(series.SampleVariance() * (1 - pi1 * p[2] * p[2] - (1 - pi1) * p[3] * p[3])), p[1], 10);
            Assert.Equal(model.LogLikelihood(p, 0), model.GoodnessOfFit, 8);
            Assert.Contains(string.Format("between {0:0.000} and {1:0.000}", p[2], p[3]), model.Description);
        }

        [Fact]
        public void ResidualsAfterTheFitStandOnTheObservationsTimeStamps()
        {
            TimeSeries series = SimulateSwitching(200, 3);
            SwitchingARMAModel model = new SwitchingARMAModel { Values = series };
            model.FitByMLE();

            // There is one residual per observation on the same time stamp; the first is the
            // observation standardised by the fitted mean and sigma.
            Assert.Equal(series.Count, model.Residuals.Count);
            for (int t = 0; t < series.Count; t++)
                Assert.Equal(series.TimeStamp(t), model.Residuals.TimeStamp(t));
            Assert.InRange(model.Residuals.SampleVariance(), 0.5, 2.0);
            Assert.Equal((series[0] - model.Parameters[0]) / model.Parameters[1], model.Residuals[0], 12);
        }

        [Fact]
        public void RealTimePredictorMixesTheRegimeForecastsByTheirProbabilities()
        {
            SwitchingARMAModel model = new SwitchingARMAModel();
            model.Parameters = SwitchingParameters(0.95, 0.95);
            TimeSeries persistent = new TimeSeries();
            double x = 0;
            // An autocorrelated series held about 3 above the model mean of 2. After a reset and
            // registration, the test expects it to read as regime 2, with Phi 0.8.
            for (int t = 0; t < 60; t++)
            {
                x = 0.8 * x + Math.Sin(t * 1.7);
                persistent.Add(new DateTime(2021, 1, 1).AddDays(t), 2.0 + 3.0 + x);
            }

            model.ResetRealTimePrediction();
            model.Register(persistent);
            double last = persistent[persistent.Count - 1];
            double p1 = model.Register(new DateTime(2021, 3, 2), last);
            DistributionSummary predictor = model.GetCurrentPredictor(new DateTime(2021, 3, 3));

            Assert.InRange(p1, 0.0, 0.2);
            // Each regime forecasts 2 + Phi·(last − 2), and the predictor's mean must be their mix
            // weighted by p1 and 1 − p1. The spread between the two forecasts adds to the unit
            // noise, so the deviation must exceed 1.
            double regime1 = -0.5 * (last - 2.0) + 2.0, regime2 = 0.8 * (last - 2.0) + 2.0;
            Assert.Equal(p1 * regime1 + (1 - p1) * regime2, predictor.Mean, 8);
            Assert.True(predictor.StdDev > 1.0);
        }

        [Fact]
        public void SwitchingModelRules()
        {
            OpenSwitchingModel model = new OpenSwitchingModel();
            Vector p = new Vector(new double[] { -1.5, 0.7, -0.3, 0.4, 0.9, 0.8 });
            Vector back = model.FromCube(model.ToCube(p));
            for (int i = 0; i < p.Length; i++) Assert.Equal(p[i], back[i], 10);

            model.Parameters = SwitchingParameters(0.9, 0.8);
            // With staying probabilities 0.9 and 0.8, regime 1's long-run share is (1 − 0.8) / (2
            // − 0.9 − 0.8) = 0.2 / 0.3 = 2/3.
            Assert.Equal(2.0 / 3.0, model.MarginalP1, 12);
            Assert.Equal(1.0 / 3.0, model.MarginalP2, 12);

            Assert.True(model.IsValid(p));
            // Each vector breaks one rule: a sigma of 0, a Phi1 of −1, a Phi2 of 1.2, a staying
            // probability of 1, and one of 0.
            Assert.False(model.IsValid(new Vector(new double[] { 0, 0.0, 0.1, 0.2, 0.5, 0.5 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0, 1.0, -1.0, 0.2, 0.5, 0.5 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0, 1.0, 0.1, 1.2, 0.5, 0.5 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0, 1.0, 0.1, 0.2, 1.0, 0.5 })));
            Assert.False(model.IsValid(new Vector(new double[] { 0, 1.0, 0.1, 0.2, 0.5, 0.0 })));
        }

        [Fact]
        public void TimeSeriesMomentsAndSortedInsert()
        {
            TimeSeries series = new TimeSeries();
            DateTime day = new DateTime(2022, 5, 1);
            series.Add(day.AddDays(2), 4.0, false);
            series.Add(day, 2.0, false);
            series.Add(day.AddDays(1), 9.0, true);
            series.Add(day.AddDays(3), 1.0, true);

            // Points added with false keep the order given, even out of date order. Days 1 and 3,
            // added with true, land at the end because each is later than the last point, while
            // day −1 goes to the front.
            Assert.Equal(new[] { 4.0, 2.0, 9.0, 1.0 }, Enumerable.Range(0, 4).Select(i => series[i]));
            Assert.Equal(day.AddDays(3), series.TimeStamp(3));
            series.Add(day.AddDays(-1), 0.0, true);
            Assert.Equal(day.AddDays(-1), series.TimeStamp(0));
            // The mean of 0, 4, 2, 9 and 1 is 16 / 5 = 3.2; the variance divides the squared
            // deviations by n − 1 = 4.
            Assert.Equal(3.2, series.SampleMean(), 12);
            Assert.Equal((0.8 * 0.8 + 1.2 * 1.2 + 5.8 * 5.8 + 2.2 * 2.2 + 3.2 * 3.2) / 4, series.SampleVariance(), 12);
        }

        [Fact]
        public void DistributionSummaryQuantilesAndMixing()
        {
            DistributionSummary summary = new DistributionSummary { Mean = 1.0, StdDev = 2.0 };
            // A step of 0.05 gives the 19 levels 0.05 to 0.95. Index 9 is the median, equal to the
            // mean, and index 18 is 1 + 2 × 1.6448536, the normal 95% point.
            summary.FillGaussianQuantiles(0.05);
            Assert.Equal(19, summary.Levels.Length);
            Assert.Equal(0.95, summary.Levels[18], 12);
            Assert.Equal(1.0, summary.Quantiles[9], 10);
            Assert.Equal(1.0 + 2.0 * 1.6448536, summary.Quantiles[18], 5);

            DistributionSummary twin = new DistributionSummary { Mean = 1.0, StdDev = 2.0 };
            twin.FillGaussianQuantiles(0.05);
            // Mixing two identical summaries, whatever the weights, must keep the mean, the
            // deviation and, to one decimal, the quantiles.
            DistributionSummary same = summary.MixWith(twin, 0.3, 0.7, 400);
            Assert.Equal(1.0, same.Mean, 12);
            Assert.Equal(2.0, same.StdDev, 12);
            for (int i = 0; i < summary.Levels.Length; i++)
                Assert.Equal(summary.Quantiles[i], same.Quantiles[i], 1);

            DistributionSummary far = new DistributionSummary { Mean = 11.0, StdDev = 2.0 };
            far.FillGaussianQuantiles(0.05);
            // Equal weights of means 1 and 11 give mean 6 and variance 4 within plus 25 between.
            // The mix's 5% point is near the lower part's 10% point, its 95% point near the upper
            // part's 90% point, and its median lies in the gap.
            DistributionSummary mix = summary.MixWith(far, 1, 1, 400);
            Assert.Equal(6.0, mix.Mean, 12);
            Assert.Equal(Math.Sqrt(4.0 + 25.0), mix.StdDev, 12);
            Assert.Equal(summary.Quantiles[1], mix.Quantiles[0], 1);
            Assert.Equal(far.Quantiles[17], mix.Quantiles[18], 1);
            Assert.InRange(mix.Quantiles[9], summary.Quantiles[18], far.Quantiles[0]);
        }
    }
}
