using System;
using System.Collections.Generic;
using System.Text;
using TorteDex;
using TorteDex.IridiumExtensions;
using TorteDex.ModelFramework;
using TorteDex.ModelFramework.Models;
using TorteDex.ModelFramework.Data;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.RandomSources;


namespace ExamplePlugin
{
    /// <summary>
    /// Allows autocorrelation that changes as a function of time, with the correlation
    /// phi(t) being a function of phi(t-1), which is the last estimate of the 
    /// autocorrelation.
    /// </summary>
    [Serializable]
    public class AdaptiveARModel : UnivariateTimeSeriesModel, IMLEEstimable
    {

        /// <summary>
        /// Initializes a new instance of the model.
        /// </summary>
        public AdaptiveARModel() :
            base()
        {
            // Parameters must exist before any property accessor runs, since they all index into
            // the vector.
            LocalInitializeParameters();

        }



        /// <summary>
        /// Gets the model description, which is defined as a function of its
        /// parameters..
        /// </summary>
        public override string Description
        {
            get
            {
                StringBuilder result = new StringBuilder(1024);
                result.AppendLine("Adaptive AR Model:");

                result.AppendFormat(
                    "Mu = {0:0.0000}{1}" +
                    "Sigma = {2:0.0000}{3}" +
                    "Bandwidth = {4:0.00}{5}" +
                    "Average Phi = {6:0.0000}{7}",
                    Mu, Environment.NewLine,
                    Sigma, Environment.NewLine,
                    Bandwidth, Environment.NewLine,
                    AveragePhi, Environment.NewLine
                    );

                return result.ToString();
            }
        }


        #region Parameters

        /// <summary>
        /// Gets or sets the mean of the process.
        /// </summary>
        private double Mu
        {
            get { return Parameters[0]; }
            set { Parameters[0] = value; }
        }


        /// <summary>
        /// Gets or sets the standard deviation of the process.
        /// </summary>
        private double Sigma
        {
            get { return Parameters[1]; }
            set { Parameters[1] = value; }
        }


        /// <summary>
        /// Gets or sets the bandwidth (punch in number greater than or equal to 2).
        /// </summary>
        private double Bandwidth
        {
            get { return Parameters[2]; }
            set { Parameters[2] = value; }
        }


        /// <summary>
        /// Gets or sets the expected value of phi (last lag autocorrelation)
        /// over all time.
        /// </summary>
        private double AveragePhi
        {
            get { return Parameters[3]; }
            set { Parameters[3] = value; }
        }


        /// <summary>
        /// This ceiling is shared by the cube mapping and the predictor's window cap, so both must
        /// use the same limit.
        /// </summary>
        const double BandwidthCeiling = 100.0;
        const double AdaptiveWeight = 0.4;


        /// <summary>
        /// Gets or sets the parameters to the model as a vector.
        /// </summary>
        public override Vector Parameters
        {
            get;
            set;
        }


        /// <summary>
        /// Converts from the unconstrained parameter space to a cube in which the
        /// Lebesgue measure is always 1.0.
        /// </summary>
        /// <remarks>
        /// <para>The parameter space is 
        /// (-inf,inf)*(0,inf)*(0,BandwidthCeiling)*(-1,1)
        /// and translates to the cube parameter limits:</para>
        /// (0,1)*(0,1)*(0,1)*(0,1)
        /// <para>The Jacobian of the transformation from unconstrained to cube is:</para>
        /// exp(param[0])/(1+exp(param[0])^2
        /// 1/(1+param[1])^2
        /// 1/BandwidthCeiling
        /// 1/2
        /// </remarks>
        /// <param name="param">A vector of parameter values.</param>
        /// <returns>A <c>MathNet.Numerics.LinearAlgebra.Vector</c> of model values in
        /// ParameterSpace.</returns>
        protected override Vector ParameterToCube(Vector param)
        {
            Vector result = new Vector(4);
            // Each coordinate maps into (0,1). For example, Sigma 1 gives 0.5, Bandwidth 30 gives
            // 0.3, and AveragePhi 0.2 gives 0.6.
            result[0] = Math.Exp(param[0]) / (1 + Math.Exp(param[0]));
            result[1] = param[1]/(1+param[1]);
            result[2] = param[2] / BandwidthCeiling;
            result[3] = (param[3] + 1) / 2;

            return result;
        }


        /// <summary>
        /// Converts from a cube in which Lebesgue measure is always 1.0
        /// to the unconstrained parameter space of the model. <b>Tester function
        /// only.</b>
        /// </summary>
        /// <param name="cube">A vector of cube coordinates.</param>
        /// <returns>MathNet.Numerics.LinearAlgebra.Vector.</returns>
        protected override Vector CubeToParameter(Vector cube)
        {
            Vector result = new Vector(4);
            // This inverts ParameterToCube coordinate by coordinate. Cube values of exactly 0 or 1
            // give infinite results for the first two entries.
            result[0] = Math.Log(cube[0] / (1 - cube[0]));
            result[1] = cube[1] / (1.0 - cube[1]);
            result[2] = cube[2] * BandwidthCeiling;
            result[3] = cube[3] * 2.0 - 1.0;

            return result;
        }


        /// <summary>
        /// Gets a short description of the model for logging, etc.
        /// </summary>
        /// <returns>Short description of the sub model type.</returns>
        public override string GetShortDescription()
        {
            return "Adaptive AR";
        }


        /// <summary>
        /// Index which points to the name of the parameter.
        /// </summary>
        /// <param name="index">Index of the parameter.</param>
        /// <returns>String name of the parameter at that index.</returns>
        public override string GetParameterName(int index)
        {
            switch (index)
            {
                case 0:  return "Mean";
                case 1:  return "Sigma";
                case 2:  return "Bandwidth";
                case 3:  return "Ave. Phi";
                default: throw new ArgumentException("Invalid index");
            }
        }


        /// <summary>
        /// Index which points to the description of the parameter.
        /// </summary>
        /// <param name="index">Index of the parameter.</param>
        /// <returns>Description of the parameter at that index.</returns>
        public override string GetParameterDescription(int index)
        {
            switch (index)
            {
                case 0:
                    return "Mean of the process";
                case 1:
                    return "Standard deviation of the process";
                case 2:
                    return "Number of data points used from history to generate " +
                        "one-step predictor";
                case 3:
                    return "Long term average of autoregressive coefficient.";
                default: throw new ArgumentException("Invalid index");
            }
        }


        /// <summary>
        /// Computes the residuals. The general signature for the residual
        /// is
        /// <c>Xt = Zt + Forecast(t)</c>
        /// or in other words, residuals are defined as the error left over after
        /// the forecast has been removed.
        /// </summary>
        public override void ComputeResidualsAndOutputs()
        {
            TimeSeries residual = new TimeSeries();
            double goodness = 0.0;
            for (int t = 0; t < values.Count; t++)
            {

                double forecast = GetOneStepPredictor(t, values);
                double z = values[t] - forecast;
                // Goodness of fit is the Gaussian log-likelihood of the one-step errors, the same
                // sum LogLikelihood computes.
                goodness += z.LogProbabilityDensity(0.0, Sigma);
                // Residuals are stored standardised as z/Sigma. The log-density above uses
                // z centred at 0.
                residual.Add(values.TimeStamp(t), z / Sigma, false);

            }

            Residuals = residual; 
            this.GoodnessOfFit = goodness;
        }
        #endregion
        #region Generators

        /// <summary>
        /// Creates a simulation of the data with the time stamps provided in the
        /// input. Can be used to generate forecasts, or simulations of past
        /// cycles with the same external inputs as those past cycles.
        /// </summary>
        /// <param name="inputs">Inputs to the model. The aspect here is thata
        /// list of dates and times are provided as inputs.</param>
        /// <param name="randomSeed">Seed to the random number generator.</param>
        /// <returns>Simulated data.</returns>
        public override object SimulateData(object inputs, int randomSeed)
        {
            List<DateTime> dates = inputs as List<DateTime>;
            // Inputs of any other type yield null, not an exception.
            if (dates == null) return null;

            AdditiveLaggedFibonacciRandomSource randomGenerator = 
                new AdditiveLaggedFibonacciRandomSource(randomSeed);

            StandardDistribution unitNormal =
                new StandardDistribution(randomGenerator);

            TimeSeries simulatedData = new TimeSeries();
            for (int t = 0; t < dates.Count; t++)
            {
                // The predictor reads simulatedData itself. Only entries 0..t-1 exist at this
                // point, which is all GetOneStepPredictor indexes. The first four points are
                // therefore Mu plus noise.
                double nextFit = GetOneStepPredictor(t, simulatedData);
                nextFit += unitNormal.NextDouble() * Sigma;

                simulatedData.Add(dates[t], nextFit, false);
            }

            simulatedData.Title = "Simul.";
            simulatedData.Description = "Simulation from " + GetDescription();
            return simulatedData;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the parameters such that they meet the right dimension and
        /// satisfy parameter states.
        /// </summary>
        private void LocalInitializeParameters()
        {
            // The index order 0..3 (Mu, Sigma, Bandwidth, AveragePhi) must match the property
            // accessors and GetParameterName.
            Parameters = new Vector(4);
            Mu = 0.0;
            Sigma = 1.0;
            Bandwidth = 30;
            AveragePhi = 0.0;

            // Mu and Sigma are derived from the data in ComputeConsequentialParameters. Only
            // Bandwidth and AveragePhi are searched freely.
            ParameterStates = new Model.ParameterState[Parameters.Length];
            ParameterStates[0] = Model.ParameterState.ConsequentialMLE;
            ParameterStates[1] = Model.ParameterState.ConsequentialMLE;
            for(int t=2; t<Parameters.Length; t++)
                ParameterStates[t]= Model.ParameterState.Free;


        }


        /// <summary>
        /// Seeds the initial state of the parameter so that the MLE search has a
        /// good chance of not getting stuck at a local peak.
        /// </summary>
        protected override void InitializeParameters()
        {
            LocalInitializeParameters();
        }


        /// <summary>
        /// Computes the one-step predictor based on the position in the series (t),
        /// the lag-1 dsiturbance, and the current time series.
        /// </summary>
        /// <param name="t">Position in the series.</param>
        /// <param name="ts">Time series.</param>
        /// <returns>One-step predictor.</returns>
        protected double GetOneStepPredictor(int t, TimeSeries ts)
        {
            // to avoid forward-state error
            if (t <= 3) return Mu;

            // The window length n is the bandwidth rounded up, at least 2, and at most t-1.
            // Capping at t-1 keeps the deepest read, ts[t-n-1], at index 0 or above. For example,
            // Bandwidth 30 at t = 10 gives n = 9, which reads ts[9] down to ts[0].
            int n = (int)Math.Ceiling(Bandwidth);
            if (n < 2) n = 2;
            if (n > t - 1) n = t - 1;

            if (n > BandwidthCeiling) n = (int)Math.Floor(BandwidthCeiling);

            double numerator = 0.0, denominator = 0.0;

            for (int j = 0; j < n; j++)
            {
                double filterWeight = 1.0;

                // Only the lag past the integer part of a fractional bandwidth is down-weighted by
                // the fraction. For example, Bandwidth 2.5 gives n = 3, and j = 2 gets weight 0.5.
                // When n was raised to 2 above a bandwidth below 2, the extra lags get the 0.01
                // floor instead.
                if (j >= (int)Math.Floor(Bandwidth))
                {
                    filterWeight = Bandwidth - Math.Floor(Bandwidth);
                    if (filterWeight < 0.01) filterWeight = 0.01;
                }
                // Each step pairs a deviation with the one before it, so the sums form a weighted
                // lag-1 regression of the recent history on itself about Mu.
                double d1 = ts[t - j - 1] - Mu;
                double d2 = ts[t - j - 2] - Mu;
                denominator += filterWeight * d2 * d2;
                numerator += filterWeight * d2 * d1;
            }

            // The coefficient blends the local lag-1 estimate and the long-run average with
            // weights 0.4 and 0.6. For example, a local estimate of 0.5 and AveragePhi 0.2 give
            // 0.4*0.5 + 0.6*0.2 = 0.32. The result is then clamped to [-1, 1].
            double phi = AdaptiveWeight * numerator / denominator + (1 - AdaptiveWeight) * AveragePhi;
            if (phi > 1.0) phi = 1.0;
            if (phi < -1.0) phi = -1.0;

            return Mu + (ts[t - 1] - Mu) * phi;
        }


        /// <summary>
        /// Computes the consequential parameters, the mean and the standard
        /// deviation, from the data.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The parameter, with the consequential values computed.</returns>
        protected override Vector ComputeConsequentialParameters(Vector parameter)
        {
            Vector cloned = parameter.Clone();

            if (ParameterStates[0]== ParameterState.ConsequentialMLE)
                cloned[0] = values.SampleMean();

            if (ParameterStates[1]== ParameterState.ConsequentialMLE)
            {
                // GetOneStepPredictor reads Bandwidth, Mu and AveragePhi through Parameters, so
                // the candidate vector, with the sample mean just placed in cloned[0], is swapped
                // in and restored afterwards.
                Vector saved = Parameters;
                double sum = 0.0;
                this.Parameters = cloned;
                for (int t = 0; t < values.Count; t++)
                {
                    double error = values[t] - GetOneStepPredictor(t, values);
                    sum += error * error;
                }

                this.Parameters = saved;
                // The standard deviation is taken over all one-step errors with a divisor of
                // Count-1, so it needs at least two values.
                cloned[1] = Math.Sqrt(sum / (values.Count - 1));

            }

            return cloned;
        }


        /// <summary>
        /// Occurs at the beginning of the maximum likelihood estimator.
        /// </summary>
        public void CarryOutPreMLEComputations()
        {
            return;
        }


        /// <summary>
        /// Computes the likelihood for any value of the parameters, showing
        /// how well the parameters fit data. Knows nothing about the state
        /// of the parameters; thus there may be a fair amount of computation
        /// required to initialize the model to evaluate the likelihood at
        /// a particular point (set of parameters).
        /// </summary>
        /// <param name="parameter">Parameter specified for likelihood computation.
        /// This parameter will always be the full parameter set.</param>
        /// <param name="penaltyFactor">Not used by this model.</param>
        /// <returns>The value of the likelihood.</returns>
        public override double LogLikelihood(Vector parameter, double penaltyFactor)
        {
            double result = 0.0;
            // The candidate is installed temporarily because the predictor and Sigma read the live
            // Parameters. The saved vector must be restored before returning.
            Vector saved = Parameters;
            Parameters = parameter;
            for (int t = 0; t < values.Count; t++)
            {

                double forecast = GetOneStepPredictor(t, values);
                double z = values[t] - forecast;
                result += z.LogProbabilityDensity(0.0, Sigma);
            }

            Parameters = saved;
            return result;
        }


        /// <summary>
        /// Checks to see if a particular <c>Vector</c> is a valid parameter vector;
        /// designed to be used with the <c>AdaptiveMLE</c> class.
        /// </summary>
        /// <param name="param">Parameter.</param>
        /// <returns><B>true</B> if sigma and bandwidth are not negative.</returns>
        protected override bool CheckParameterValidity(Vector param)
        {
            if (param[1] < 0) return false;
            if (param[2] < 0) return false;
            return true;
        }


        /// <summary>
        /// Computes the autocorrelation function (ACF) of the time series as
        /// specified by the structure of the model.
        /// </summary>
        /// <param name="maxLag">The maximum lag.</param>
        /// <param name="normalize">Not used by this model.</param>
        /// <returns>Vector of the autocorrelation function at lags 0...maxLag,
        /// with lag 0 set to 1.0 and all other lags zero.</returns>
        public override Vector ComputeACF(int maxLag, bool normalize)
        {
            Vector acf = new Vector(maxLag + 1);
            acf[0] = 1.0;
            return acf;
        }



        #endregion

    }


}
