/*
 * Fits a two-regime switching AR(1) model, in which the lag coefficient is Phi1 or Phi2 according
 * to a hidden two-state Markov chain with self-transition probabilities P_11 and P_22. All six
 * parameters live in one vector, read through named properties. The batch path runs Hamilton's
 * filter over the stored series to get the log-likelihood and standardized residuals.
 * ComputeLogLikelihood and ComputeConsequentialParameters swap a candidate vector into Parameters
 * for the duration of the call and then restore it. The real-time path runs the same filter one
 * value at a time: call ResetRealTimePrediction first, then Register for each new value, then
 * GetCurrentPredictor to read the mixture built by the last Register.
 */
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;
using TorteDex.ModelFramework.Data;
using TorteDex;
using TorteDex.ModelFramework;
using TorteDex.IridiumExtensions;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Text;

namespace TorteDex.ModelFramework.Models
{
    /// <summary>
    /// Two-regime switching AR(1) model: the autoregressive coefficient
    /// switches between two values according to a two-state Markov chain.
    /// </summary>
    [Serializable]
    public class SwitchingARMAModel : UnivariateTimeSeriesModel, IRealTimePredictable
    {
        /// <summary>
        /// Unused within this class.
        /// </summary>
        const double epsilon = 1E-30;
        /// <summary>
        /// Regime probabilities for the next value, carried between Register calls. Because the
        /// field is not serialized, it stays null until ResetRealTimePrediction runs.
        /// </summary>
        [NonSerialized] Vector predictiveStateDn;
        [NonSerialized] double previousValue;
        [NonSerialized] DistributionSummary predObsDn;

        /// <summary>
        /// Index layout of Parameters: 0 Mu, 1 Sigma, 2 Phi1, 3 Phi2, 4 P_11, 5 P_22.
        /// </summary>
        private double Mu { get { return Parameters[0]; } set { Parameters[0] = value; } }
        private double Sigma { get { return Parameters[1]; } set { Parameters[1] = value; } }
        private double Phi1 { get { return Parameters[2]; } set { Parameters[2] = value; } }
        private double Phi2 { get { return Parameters[3]; } set { Parameters[3] = value; } }
        private double PTransition11 { get { return Parameters[4]; } set { Parameters[4] = value; } }
        private double PTransition22 { get { return Parameters[5]; } set { Parameters[5] = value; } }

        public override string GetParameterName(int index)
        {
            switch (index)
            {
                case 0: return "Mu";
                case 1: return "Sigma";
                case 2: return "Phi(1)";
                case 3: return "Phi(2)";
                case 4: return "P_11";
                case 5: return "P_22";
                default: throw new ArgumentException("Invalid parameter index");
            }
        }

        public override string GetParameterDescription(int index)
        {
            return null;
        }

        public double MarginalP1
        {
            get
            {
                // Solve for the stationary dist of the Markov Chain
                double p11 = PTransition11, p22 = PTransition22;
                // Stationary probability of regime 1, equal to (1-p22)/(2-p11-p22) written with
                // both signs flipped. Example: p11=0.9, p22=0.8 gives -0.2/-0.3, about 0.667; the
                // defaults 0.95/0.95 give 0.5.
                return (p22 - 1) / (p11 + p22 - 2);
            }
        }

        public double MarginalP2
        {
            get
            {
                // Solve for the stationary dist of the Markov Chain
                return 1.0 - MarginalP1;
            }
        }

        public SwitchingARMAModel()
        {
            LocalInitializeParameters();
        }

        public override string Description
        {
            get
            {
                StringBuilder sb = new StringBuilder(1024);
                sb.AppendLine("Switching AR Model:");
                sb.AppendFormat("X(t) = Phi(t) X(t-1) + Z(t)");
                sb.AppendLine();
                sb.AppendFormat("Phi(t) switches between {0:0.000} and {1:0.000}{2}", Phi1, Phi2, Environment.NewLine);
                sb.AppendLine("with transition probability matrix");
                sb.AppendFormat("[ [{0:0.000}  {1:0.000}]   {2}", PTransition11, 1 - PTransition11, Environment.NewLine);
                sb.AppendFormat("  [{0:0.000}  {1:0.000}] ] {2}", 1 - PTransition22, PTransition22, Environment.NewLine);
                sb.AppendLine();
                sb.AppendFormat("Z(t) ~ N(0,{0:0.0000}^2) (iid){1}", Sigma, Environment.NewLine);
                sb.AppendFormat("Mean     = {0:0.0000}{1}", Mu, Environment.NewLine);
                return sb.ToString();
            }
        }

        public override string GetShortDescription()
        {
            return "SwitchAR";
        }

        private Vector parameters;
        public override Vector Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        protected override Vector ParameterToCube(Vector param)
        {
            // Maps each parameter into a unit-interval coordinate; CubeToParameter is the inverse.
            Vector cube = new Vector(2 * 3);
            // Logistic transform of Mu, so any real Mu lands in (0,1).
            cube[0] = Math.Exp(param[0]) / (1 + Math.Exp(param[0]));
            // Sends Sigma in (0,∞) to (0,1); Sigma=1 gives 0.5.
            cube[1] = param[1] / (1 + param[1]);
            cube[2] = (param[2] + 1) / 2.0;
            // Phi2 is stored as the fraction of the distance from Phi1 up to 1. Example: Phi1=0.2
            // and Phi2=0.6 give (0.4)/(0.8)=0.5.
            cube[3] = (param[3] - param[2]) / (1 - param[2]);
            // Transition probabilities are already in (0,1), so they pass through unchanged.
            cube[4] = param[4];
            cube[5] = param[5];
            return cube;
        }

        protected override Vector CubeToParameter(Vector cube)
        {
            Vector param = new Vector(2 * 3);
            param[0] = Math.Log(cube[0] / (1 - cube[0]));
            param[1] = cube[1] / (1 - cube[1]);
            param[2] = cube[2] * 2 - 1; // Phi1 runs from -1 to 1
            // Inverts the relative coding: cube[3]=0.5 with Phi1=0.2 gives 0.8*0.5+0.2=0.6. A
            // cube[3] in [0,1) places Phi2 between Phi1 and 1.
            param[3] = (1 - param[2]) * cube[3] + param[2];
            param[4] = cube[4];
            param[5] = cube[5];
            return param;
        }

        protected override bool CheckParameterValidity(Vector param)
        {
            bool success = true;
            // Sigma must be positive, each Phi must lie strictly inside (-1,1), and each
            // self-transition probability must lie strictly inside (0,1).
            if (param[1] <=0 ) success = false;
            if (Math.Abs(param[2]) >= 1) success = false;
            if (Math.Abs(param[3]) >= 1) success = false;
            if (param[4] >= 1 || param[4] <= 0) success = false;
            if (param[5] >= 1 || param[5] <= 0) success = false;
            return success;
        }

        public override void ComputeResidualsAndOutputs()
        {
            TimeSeries resids = new TimeSeries();
            // The fit criterion is the log-likelihood, filled in during the same pass that
            // collects the residuals.
            GoodnessOfFit = ComputeLogLikelihood(Parameters, resids);
            this.residuals = resids;
        }

        private Matrix BuildTransitionMatrix()
        {
            // Row i holds the probabilities of moving from regime i+1 to each regime, so each row
            // sums to 1.
            Matrix transition = new Matrix(2, 2);
            transition[0, 0] = PTransition11;
            transition[0, 1] = 1 - PTransition11;
            transition[1, 0] = 1 - PTransition22;
            transition[1, 1] = PTransition22;
            return transition;
        }

        /// <summary>
        /// Returns the log-Likelihood of the model
        /// </summary>
        public override double LogLikelihood(Vector parameter, double penaltyFactor)
        {
            // penaltyFactor is not used; this is the plain filtered log-likelihood.
            return ComputeLogLikelihood(parameter, null);
        }

        private double ComputeLogLikelihood(Vector parameter, TimeSeries resids)
        {
            Vector storedp = this.Parameters;
            Parameters = parameter;
            int N = values.Count;
            // Initialize P(x_t-1 = 1) = P(x_t-1 = 2) = 0.5
            Vector predictiveState = new Vector(new double[] { 0.5, 0.5 });
            Matrix transition = BuildTransitionMatrix();
            // After transposing, multiplying by a column of current regime probabilities gives the
            // next-step probabilities, P(next=j)=sum over i of P[i,j]*pi_i.
            transition.Transpose(); //To use column vector convention

            // Compute the log-Likelihood following Hamilton's Filter algorithm

            double logLikelihood = 0;
            for (int t = 0; t < N; t++)
            {
                // At t = 0 there is no prior value, so the lag term is 0 and both regime means
                // reduce to Mu.
                double v0 = t > 0 ? values[t - 1] - Mu : 0.0;
                double x0 = Phi1 * v0 + Mu;
                double x1 = Phi2 * v0 + Mu;
                // Log densities of the observation under each regime's conditional mean, working
                // in logs so that very unlikely values do not underflow.
                double logP0 = NormalDistributionExtensions.LogProbabilityDensity(values[t] - x0, 0, Sigma);
                double logP1 = NormalDistributionExtensions.LogProbabilityDensity(values[t] - x1, 0, Sigma);

                if (resids != null)
                {
                    // The residual uses the regime-weighted mean from the predictive probabilities
                    // before this observation updates them, scaled by Sigma.
                    double mean = predictiveState[0] * x0 + predictiveState[1] * x1;
                    double s = (values[t] - mean) / Sigma;
                    resids.Add(values.TimeStamp(t), s);
                }

                // Compute likelihood of observation t
                double maxLogP = Math.Max(logP0, logP1);
                // Shifting both logs by their maximum makes the larger exponent exp(0)=1. Example:
                // logs of -800 and -805 become 0 and -5, v=0.5*1+0.5*0.0067, about 0.503, and
                // adding maxLogP back restores the scale.
                logP0 -= maxLogP;
                logP1 -= maxLogP;
                double v = predictiveState[0] * Math.Exp(logP0) + predictiveState[1] * Math.Exp(logP1);
                logLikelihood += Math.Log(v) + maxLogP;

                // Update state probabilities using Bayes theorem
                Vector conditionalState = new Vector(2); // Calculated state probabilities
                // The shifted densities can be used here because the common factor exp(maxLogP)
                // cancels when the vector is normalized.
                conditionalState[0] = predictiveState[0] * Math.Exp(logP0);
                conditionalState[1] = predictiveState[1] * Math.Exp(logP1);
                conditionalState *= 1.0 / conditionalState.Sum();

                // Update predictive state (projected one step ahead)
                predictiveState = (transition * conditionalState.ToColumnMatrix()).ToVector();
                // The transposed matrix already preserves the sum; renormalizing keeps rounding
                // drift from building up over a long series.
                predictiveState = predictiveState * 1.0 / predictiveState.Sum();
            }
            // Restores the caller's parameters so that evaluating a candidate vector leaves the
            // model unchanged.
            this.Parameters = storedp;

            return logLikelihood;
        }

        protected override Vector ComputeConsequentialParameters(Vector parameter)
        {

            Vector storedp = this.Parameters;
            Parameters = parameter;

            // Consequential parameters are set from the data rather than optimized; only Mu and
            // Sigma support this.
            if (ParameterStates[0] == Model.ParameterState.Consequential)
                Mu = values.SampleMean();
            if (ParameterStates[1] == Model.ParameterState.Consequential)
            {
                double var = values.SampleVariance();
                // Takes the noise variance as the sample variance times (1 minus the
                // stationary-weighted Phi squared). Example: var=2, pi=0.5/0.5, Phi1=0.5, Phi2=0
                // gives 2*0.875=1.75, so Sigma is about 1.323.
                double noiseVariance = var * (1 - MarginalP1 * Phi1 * Phi1 - MarginalP2 * Phi2 * Phi2);
                Sigma = Math.Sqrt(noiseVariance);
            }
            // The AR coefficients and both transition probabilities have no data-derived value, so
            // marking any of them consequential throws.
            if (ParameterStates[2] == Model.ParameterState.Consequential)
                throw new ApplicationException("Phi1 cannot be consequential.");
            if (ParameterStates[3] == Model.ParameterState.Consequential)
                throw new ApplicationException("Phi2 cannot be consequential.");
            if (ParameterStates[4] == Model.ParameterState.Consequential)
                throw new ApplicationException("Phi1 cannot be consequential.");
            if (ParameterStates[5] == Model.ParameterState.Consequential)
                throw new ApplicationException("Phi2 cannot be consequential.");

            Vector cp = Parameters;
            Parameters = storedp;

            return cp;
        }

        public override object SimulateData(object inputs, int randomSeed)
        {
            throw new NotImplementedException();
        }

        public object BuildForecasts(object inputs)
        {
            // Shows a message box and returns null instead of forecasts.
            MessageBox.Show("Forecasting not yet implemented for Switching AR models.", "Error");
            return null;
        }

        private void LocalInitializeParameters()
        {
            // Defaults: zero mean, unit noise, no autocorrelation in either regime and persistent
            // regimes (0.95 each). Mu and Sigma are consequential; the other four are free.
            Parameters = new Vector(2 * 3);
            Mu = 0;
            Sigma = 1;
            Phi1 = 0;
            Phi2 = 0;
            PTransition11 = 0.95;
            PTransition22 = 0.95;
            ParameterStates = new ParameterState[Parameters.Length];
            ParameterStates[0] = ParameterState.Consequential; //Mu
            ParameterStates[1] = ParameterState.Consequential; //Sigma
            for (int i = 2; i < Parameters.Length; i++) ParameterStates[i] = ParameterState.Free;
        }
        
        protected override void InitializeParameters()
        {
            LocalInitializeParameters();
        }

        public Matrix EstimatePredictiveLogReturnDistributions(int t, Matrix thresholds)
        {
            throw new NotImplementedException();
        }

        public override Vector ComputeACF(int maxLag, bool normalize)
        {
            // Holds maxLag+1 entries; only lag zero is written, with 1.
            Vector acf = new Vector(maxLag + 1);
            acf[0] = 1.0;
            return acf;
        }

        /// <summary>
        /// Initializes the model for recursive predictions and updating
        /// </summary>
        public void ResetRealTimePrediction()
        {
            // Starts with equal regime probabilities, as the batch filter does.
            predictiveStateDn = new Vector(new double[] { 0.5, 0.5 });
            // Setting the previous value to Mu makes the first lag term zero, matching t=0 in
            // ComputeLogLikelihood.
            previousValue = Mu;
            predObsDn = new DistributionSummary() { Mean = 0.0, StdDev = 1.0 };
            predObsDn.FillGaussianQuantiles(0.01);
        }

        /// <summary>
        /// Registers all points in a series with the model and uses the values for updating.
        /// </summary>
        /// <param name="series"></param>
        public void Register(TimeSeries series)
        {
            for (int i = 0; i < series.Count; i++)
                Register(series.TimeStamp(i), series[i]);
        }

        /// <summary>
        /// One filter step on a new value: weight the predicted regime probabilities by each
        /// regime's density, normalize, project one step ahead, and return the probability of
        /// regime 1 for the next value. Unlike the batch filter, it uses raw densities rather than
        /// log-shifted ones, and it does not renormalize after projecting.
        /// </summary>
        public double Register(DateTime timeStamp, double value)
        {
            Matrix transition = BuildTransitionMatrix();
            transition.Transpose(); //To use column vector convention
            NormalDistribution normal = new NormalDistribution(0, Sigma);
            // Update with latest value
            double x0 = Phi1 * (previousValue - Mu) + Mu;
            double x1 = Phi2 * (previousValue - Mu) + Mu;
            double p0 = normal.ProbabilityDensity(value - x0);
            double p1 = normal.ProbabilityDensity(value - x1);
            Vector conditionalState = new Vector(2); // Calculated state probabilities
            conditionalState[0] = predictiveStateDn[0] * p0;
            conditionalState[1] = predictiveStateDn[1] * p1;
            conditionalState *= 1.0 / conditionalState.Sum();
            predictiveStateDn = (transition * conditionalState.ToColumnMatrix()).ToVector();
            double v = predictiveStateDn[0];
            // Create overall forecast
            DistributionSummary predObs1 = new DistributionSummary();
            DistributionSummary predObs2 = new DistributionSummary();
            // Next-step forecasts condition on the value just received, so each regime gives a
            // Gaussian centred at its own AR prediction with spread Sigma.
            predObs1.Mean = Phi1 * (value - Mu) + Mu;
            predObs1.StdDev = Sigma;
            predObs2.Mean = Phi2 * (value - Mu) + Mu;
            predObs2.StdDev = Sigma;
            predObs1.FillGaussianQuantiles(0.005);
            predObs2.FillGaussianQuantiles(0.005);
            // The stored predictor is the two regime forecasts mixed with the next-step regime
            // probabilities as weights.
            predObsDn = predObs1.MixWith(predObs2, predictiveStateDn[0], predictiveStateDn[1], 400);
            // Record ready for next step
            previousValue = value;
            return v;
        }

        public DistributionSummary GetCurrentPredictor(DateTime futureTime)
        {
            // futureTime is ignored; this always returns the one-step mixture from the latest
            // Register, or the standard normal set by ResetRealTimePrediction.
            return predObsDn;
        }
    }
}
