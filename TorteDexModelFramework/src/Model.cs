using System;
using MathNet.Numerics.LinearAlgebra;

namespace TorteDex.ModelFramework
{
    /// <summary>
    /// A parametric model. The parameters map to and from a unit cube, in which the maximum
    /// likelihood search runs over the Free coordinates.
    /// </summary>
    [Serializable]
    public abstract class Model
    {
        /// <summary>
        /// Free parameters are searched; Consequential and ConsequentialMLE ones are computed
        /// from the others by ComputeConsequentialParameters.
        /// </summary>
        public enum ParameterState { Free, Consequential, ConsequentialMLE }

        public ParameterState[] ParameterStates { get; protected set; }

        public abstract Vector Parameters { get; set; }

        public abstract string Description { get; }

        public string GetDescription()
        {
            return Description;
        }

        public abstract string GetShortDescription();

        public abstract string GetParameterName(int index);

        public abstract string GetParameterDescription(int index);

        protected abstract Vector ParameterToCube(Vector param);

        protected abstract Vector CubeToParameter(Vector cube);

        protected abstract bool CheckParameterValidity(Vector param);

        protected abstract Vector ComputeConsequentialParameters(Vector parameter);

        protected abstract void InitializeParameters();

        public abstract double LogLikelihood(Vector parameter, double penaltyFactor);
    }
}
