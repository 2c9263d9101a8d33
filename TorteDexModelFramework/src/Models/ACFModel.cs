using System;
using System.Collections.Generic;
using System.Text;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.RandomSources;
using TorteDex.ModelFramework.Data;

namespace TorteDex.ModelFramework.Models
{
    /// <summary>
    /// A stationary Gaussian process with mean Mu, standard deviation Sigma and autocorrelations
    /// Rho(1) ... Rho(order); all later lags are zero.
    /// </summary>
    [Serializable]
    public class ACFModel : UnivariateTimeSeriesModel
    {
        private readonly int order;

        public ACFModel(int order)
        {
            this.order = order;
            LocalInitializeParameters();
        }

        private double Mu { get { return Parameters[0]; } set { Parameters[0] = value; } }
        private double Sigma { get { return Parameters[1]; } set { Parameters[1] = value; } }

        public override Vector Parameters { get; set; }

        public override string Description
        {
            get
            {
                StringBuilder sb = new StringBuilder(1024);
                sb.AppendLine("ACF Model:");
                sb.AppendFormat("Mu = {0:0.0000}{1}", Mu, Environment.NewLine);
                sb.AppendFormat("Sigma = {0:0.0000}{1}", Sigma, Environment.NewLine);
                for (int k = 1; k <= order; k++)
                    sb.AppendFormat("Rho({0}) = {1:0.0000}{2}", k, Parameters[k + 1], Environment.NewLine);
                return sb.ToString();
            }
        }

        public override string GetShortDescription()
        {
            return string.Format("ACF({0})", order);
        }

        public override string GetParameterName(int index)
        {
            if (index == 0) return "Mu";
            if (index == 1) return "Sigma";
            if (index >= 2 && index < order + 2) return string.Format("Rho({0})", index - 1);
            throw new ArgumentException("Invalid index");
        }

        public override string GetParameterDescription(int index)
        {
            if (index == 0) return "Mean of the process";
            if (index == 1) return "Standard deviation of the process";
            if (index >= 2 && index < order + 2) return string.Format("Autocorrelation at lag {0}", index - 1);
            throw new ArgumentException("Invalid index");
        }

        protected override Vector ParameterToCube(Vector param)
        {
            Vector cube = new Vector(order + 2);
            cube[0] = Math.Exp(param[0]) / (1 + Math.Exp(param[0]));
            cube[1] = param[1] / (1 + param[1]);
            for (int k = 2; k < order + 2; k++) cube[k] = (param[k] + 1) / 2.0;
            return cube;
        }

        protected override Vector CubeToParameter(Vector cube)
        {
            Vector param = new Vector(order + 2);
            param[0] = Math.Log(cube[0] / (1 - cube[0]));
            param[1] = cube[1] / (1 - cube[1]);
            for (int k = 2; k < order + 2; k++) param[k] = cube[k] * 2 - 1;
            return param;
        }

        /// <summary>
        /// Sigma must be positive, every |Rho| below 1, and the correlations must form a valid
        /// ACF: the prediction variances of the innovations recursion stay positive.
        /// </summary>
        protected override bool CheckParameterValidity(Vector param)
        {
            if (!(param[1] > 0)) return false;
            for (int k = 2; k < order + 2; k++)
                if (Math.Abs(param[k]) >= 1) return false;
            return !double.IsNaN(Filter(param, values, null, null));
        }

        protected override Vector ComputeConsequentialParameters(Vector parameter)
        {
            Vector cp = parameter.Clone();
            if (ParameterStates[0] == ParameterState.Consequential)
                cp[0] = values.SampleMean();
            if (ParameterStates[1] == ParameterState.Consequential)
                cp[1] = Math.Sqrt(values.SampleVariance());
            return cp;
        }

        protected override void InitializeParameters()
        {
            LocalInitializeParameters();
        }

        private void LocalInitializeParameters()
        {
            Parameters = new Vector(order + 2);
            Mu = 0;
            Sigma = 1;
            ParameterStates = new ParameterState[order + 2];
            ParameterStates[0] = ParameterState.Consequential; // Mu
            ParameterStates[1] = ParameterState.Consequential; // Sigma
            for (int k = 2; k < order + 2; k++) ParameterStates[k] = ParameterState.Free;
        }

        /// <summary>
        /// The exact Gaussian log-likelihood, by the innovations recursion on the autocovariances.
        /// </summary>
        public override double LogLikelihood(Vector parameter, double penaltyFactor)
        {
            return Filter(parameter, values, null, null);
        }

        public override void ComputeResidualsAndOutputs()
        {
            TimeSeries resids = new TimeSeries();
            GoodnessOfFit = Filter(Parameters, values, resids, null);
            residuals = resids;
        }

        public override Vector ComputeACF(int maxLag, bool normalize)
        {
            Vector acf = new Vector(maxLag + 1);
            for (int k = 0; k <= maxLag; k++)
                acf[k] = Autocovariance(Parameters, k) / (normalize ? Sigma * Sigma : 1.0);
            return acf;
        }

        public override object SimulateData(object inputs, int randomSeed)
        {
            List<DateTime> dates = inputs as List<DateTime>;
            if (dates == null) return null;

            StandardDistribution unitNormal =
                new StandardDistribution(new AdditiveLaggedFibonacciRandomSource(randomSeed));
            double[] simulated = new double[dates.Count];
            for (int t = 0; t < simulated.Length; t++) simulated[t] = unitNormal.NextDouble();
            Filter(Parameters, null, null, simulated);

            TimeSeries simulatedData = new TimeSeries();
            for (int t = 0; t < dates.Count; t++)
                simulatedData.Add(dates[t], simulated[t], false);
            simulatedData.Title = "Simul.";
            simulatedData.Description = "Simulation from " + GetDescription();
            return simulatedData;
        }

        private double Autocovariance(Vector param, int lag)
        {
            if (lag == 0) return param[1] * param[1];
            if (lag <= order) return param[1] * param[1] * param[lag + 1];
            return 0.0;
        }

        /// <summary>
        /// Runs the innovations recursion for the process with these parameters. Each value is
        /// predicted from the earlier innovations with variance v(n); only the last order
        /// coefficients are non-zero, since later autocovariances are. Returns the log-likelihood
        /// of the series (NaN once a prediction variance is not positive), adds the standardized
        /// innovations to resids when given. With simulated given, it holds standard normal draws
        /// in place of a series, and each is replaced by the value it drives.
        /// </summary>
        private double Filter(Vector param, TimeSeries series, TimeSeries resids, double[] simulated)
        {
            int n = simulated != null ? simulated.Length : series.Count;
            double mu = param[0];
            double[] v = new double[n];
            double[] errors = new double[n];
            double[][] theta = new double[n][];
            double logLikelihood = 0.0;
            for (int t = 0; t < n; t++)
            {
                theta[t] = new double[order + 1];
                int first = Math.Max(0, t - order);
                for (int k = first; k < t; k++)
                {
                    double sum = Autocovariance(param, t - k);
                    for (int j = first; j < k; j++)
                        sum -= theta[k][k - j] * theta[t][t - j] * v[j];
                    theta[t][t - k] = sum / v[k];
                }
                v[t] = Autocovariance(param, 0);
                double prediction = mu;
                for (int j = first; j < t; j++)
                {
                    v[t] -= theta[t][t - j] * theta[t][t - j] * v[j];
                    prediction += theta[t][t - j] * errors[j];
                }
                if (!(v[t] > 0)) return double.NaN;

                double value = simulated != null ? prediction + Math.Sqrt(v[t]) * simulated[t] : series[t];
                if (simulated != null) simulated[t] = value;
                errors[t] = value - prediction;
                logLikelihood += -0.5 * (Math.Log(2 * Math.PI * v[t]) + errors[t] * errors[t] / v[t]);
                if (resids != null) resids.Add(series.TimeStamp(t), errors[t] / Math.Sqrt(v[t]));
            }
            return logLikelihood;
        }
    }
}
