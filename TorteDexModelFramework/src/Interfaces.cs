using System;
using TorteDex.ModelFramework.Data;

namespace TorteDex.ModelFramework
{
    /// <summary>
    /// A model that predicts recursively as new values arrive.
    /// </summary>
    public interface IRealTimePredictable
    {
        void ResetRealTimePrediction();

        void Register(TimeSeries series);

        double Register(DateTime timeStamp, double value);

        DistributionSummary GetCurrentPredictor(DateTime futureTime);
    }

    /// <summary>
    /// A model with work to do before its maximum likelihood search.
    /// </summary>
    public interface IMLEEstimable
    {
        void CarryOutPreMLEComputations();
    }
}
