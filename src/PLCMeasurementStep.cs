using System;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines the PLC measurement step.
    /// </summary>
    public class PLCMeasurementStep : PhotometricMultiWavelengthMeasurementStep
    {
        /// <summary>
        /// Intializes a new instance of the <see cref="PLCMeasurementStep"/> class.
        /// </summary>
        public PLCMeasurementStep()
        {
            this.Type = Platform.Domain.StepType.PLCMeasurement;
            // These run after the base constructor and replace its defaults: zero duration, lag
            // and filter interval, no continuous mode, and 100 ms sampling.
            Duration = TimeSpan.Zero;
            ContinuousMode = false;
            LagTime = TimeSpan.Zero;
            SamplingTime = TimeSpan.FromMilliseconds(100);
            FilterInterval = TimeSpan.Zero;
        }
    }
}
