namespace Interfaces
{
    /// <summary>
    /// Days of the evaluation period: the whole period and the days gone.
    /// </summary>
    public sealed class LicEvaluationData
    {
        public int EvaluationPeriodMax { get; set; }

        public int EvaluationPeriodGone { get; set; }

        public int EvaluationPeriodRemaining
        {
            get
            {
                return EvaluationPeriodMax - EvaluationPeriodGone;
            }
        }
    }
}
