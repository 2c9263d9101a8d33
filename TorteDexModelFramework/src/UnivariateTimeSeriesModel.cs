/*
 * Fits a single-series model by maximum likelihood. FitByMLE sets initial parameters, runs any
 * pre-search work, then lets Nelder-Mead move only the Free coordinates of the unit cube. Each
 * trial point is mapped back, completed by its consequential parameters, checked and scored by
 * negative log-likelihood. The best valid point is recorded inside the score function, becomes
 * Parameters, and residuals and outputs are then computed from it.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;
using TorteDex.ModelFramework.Data;

namespace TorteDex.ModelFramework
{
    /// <summary>
    /// A model of a single time series, given to it through Values.
    /// </summary>
    [Serializable]
    public abstract class UnivariateTimeSeriesModel : Model
    {
        protected TimeSeries values;
        protected TimeSeries residuals;

        public TimeSeries Values
        {
            get { return values; }
            set { values = value; }
        }

        public TimeSeries Residuals
        {
            get { return residuals; }
            protected set { residuals = value; }
        }

        public double GoodnessOfFit { get; protected set; }

        public abstract void ComputeResidualsAndOutputs();

        public abstract object SimulateData(object inputs, int randomSeed);

        public abstract Vector ComputeACF(int maxLag, bool normalize);

        /// <summary>
        /// Fits the model to Values by maximum likelihood: a Nelder-Mead search over the Free
        /// coordinates of the unit cube, starting from the initial parameters, where each point
        /// is mapped back, completed by its consequential parameters and scored by LogLikelihood.
        /// </summary>
        public void FitByMLE()
        {
            InitializeParameters();
            IMLEEstimable estimable = this as IMLEEstimable;
            // Runs after InitializeParameters and before the starting point is read from
            // Parameters.
            if (estimable != null) estimable.CarryOutPreMLEComputations();

            Vector startCube = ParameterToCube(Parameters);
            List<int> free = new List<int>();
            for (int i = 0; i < ParameterStates.Length; i++)
                if (ParameterStates[i] == ParameterState.Free) free.Add(i);

            // Starts as the completed start point, so this is the result when there are no Free
            // parameters or no trial scores as valid.
            Vector best = ComputeConsequentialParameters(CubeToParameter(startCube));
            double bestScore = double.MaxValue;
            Func<Vector<double>, double> score = point =>
            {
                // Non-Free coordinates keep their start values; the clone keeps startCube
                // unchanged between calls.
                Vector cube = startCube.Clone();
                for (int j = 0; j < free.Count; j++)
                {
                    // The negated test also rejects NaN coordinates; a rejected point scores
                    // MaxValue.
                    if (!(point[j] > 0.0 && point[j] < 1.0)) return double.MaxValue;
                    cube[free[j]] = point[j];
                }
                Vector param = ComputeConsequentialParameters(CubeToParameter(cube));
                if (!CheckParameterValidity(param)) return double.MaxValue;
                double logLikelihood = LogLikelihood(param, 0);
                if (double.IsNaN(logLikelihood) || double.IsInfinity(logLikelihood)) return double.MaxValue;
                // Recording the best here lets it survive a MaximumIterationsException.
                if (-logLikelihood < bestScore)
                {
                    bestScore = -logLikelihood;
                    best = param;
                }
                return -logLikelihood;
            };

            if (free.Count > 0)
            {
                Vector<double> initialGuess = Vector<double>.Build.Dense(free.Count, j => startCube[free[j]]);
                // Initial steps of 0.1 in cube units; a start of 0.95 gives a vertex at 1.05,
                // which scores MaxValue.
                Vector<double> perturbation = Vector<double>.Build.Dense(free.Count, 0.1);
                try
                {
                    // Tolerance 1e-8 and at most 2000 iterations; the result is taken from best
                    // rather than from the returned minimum.
                    NelderMeadSimplex.Minimum(ObjectiveFunction.Value(score), initialGuess, perturbation, 1e-8, 2000);
                }
                catch (MaximumIterationsException)
                {
                    // The best point seen so far stands.
                }
            }

            Parameters = best;
            ComputeResidualsAndOutputs();
        }
    }
}
