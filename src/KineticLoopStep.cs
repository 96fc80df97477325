using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{ 
    /// <summary>
    /// A protocol step that repeats at a given interval, with optional shaking.
    /// </summary>
    public class KineticLoopStep : GeneralReaderProtocolStep, IExtendedEntity<KineticLoopStep>, IKineticLoopStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KineticLoopStep"/> class.
        /// </summary>
        public KineticLoopStep()
        {
            // Defaults for a new step are no loops, a zero-length interval and zero shake times,
            // and shaking off. Speed and force are set to low. ShakeFrequency and TotalDuration
            // are left null.
            Type = StepType.KineticLoopStep;

            if (!LoopCount.HasValue)
            {
                LoopCount = 0;
            }

            if (!IterationInterval.HasValue)
            {
                // new TimeSpan() is a zero duration, the same as TimeSpan.Zero.
                IterationInterval = new TimeSpan();
            }

            if (!ShakeOnTime.HasValue)
            {
                ShakeOnTime = new TimeSpan();
            }

            if (!ShakeOffTime.HasValue)
            {
                ShakeOffTime = new TimeSpan();
            }

            if (!BackGroundShake.HasValue)
            {
                BackGroundShake = false;
            }

            if (!IsContinuousShake.HasValue)
            {
                IsContinuousShake = false;
            }

            if (!ShakeSpeed.HasValue)
            {
                // The namespace prefix is needed because the property ShakeSpeed, whose type is
                // ShakeSpeed?, hides the enum name inside this class.
                ShakeSpeed = Domain.ShakeSpeed.Low;
            }

            if (!ShakeForce.HasValue)
            {
                ShakeForce = Domain.ShakingForce.Low;
            }
        }       

        /// <summary>
        /// Gets or sets the loop count.
        /// </summary>
        /// <value>
        /// The loop count.
        /// </value>
        public int? LoopCount { get; set; }

        /// <summary>
        /// Gets or sets the iteration interval.
        /// </summary>
        /// <value>
        /// The iteration interval.
        /// </value>
        public TimeSpan? IterationInterval { get; set; }

        /// <summary>
        /// Calculated total duration of the loop added by Sequence Validation. 
        /// </summary>
        /// <value>
        /// The total duration.
        /// </value>
        [NotMapped]
        public TimeSpan? TotalDuration { get; set; }

        /// <summary>
        /// Used as DateTime to show in table UI
        /// </summary>
        [IgnoreDataMember]
        public DateTime? TotalDurationDateTime
        {
            get
            {
                // This property holds no state of its own. It reads and writes TotalDuration, so
                // setting it from the table changes the value that is extracted and diffed. It is
                // itself neither extracted nor serialized.
                return TotalDuration.ToDurationDateTime();
            }
            set
            {
                TotalDuration = value.ToDurationTimeSpan();
            }
        }

        /// <summary>
        /// BackGround Shaking Feature Disable.
        /// </summary>
        /// <value>
        /// True if BackGround Shaking Feature Disable. 
        /// </value>
        public bool? BackGroundShake { get; set; }

        /// <summary>
        /// Continuous Shake Feature.
        /// </summary>
        /// <value>
        /// True if Continuous Shaking Feature Enabled. 
        /// </value>
        public bool? IsContinuousShake { get; set; }

        /// <summary>
        /// Gets or sets the shake duration.
        /// </summary>
        /// <value>
        /// The shake on time.
        /// </value>
        public TimeSpan? ShakeOnTime { get; set; }

        /// <summary>
        /// Gets or sets the shake off time.
        /// </summary>
        /// <value>
        /// The shake off time.
        /// </value>
        public TimeSpan? ShakeOffTime { get; set; }

        /// <summary>
        /// Gets or sets the shake speed.
        /// </summary>
        /// <value>
        /// The shake speed.
        /// </value>
        public ShakeSpeed? ShakeSpeed { get; set; }

        /// <summary>
        /// Gets or sets the shake force.
        /// </summary>
        /// <value>
        /// The shake force.
        /// </value>
        public ShakingForce? ShakeForce { get; set; }

        /// <summary>
        /// Gets or sets the shake frequency in Hertz.
        /// </summary>
        /// <value>
        /// The shake frequency in Hertz.
        /// </value>
        public int? ShakeFrequency { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            // The base properties come first and the loop and shake settings are appended after
            // them.
            IList<IProperty> properties = base.Extract();

            properties.Add(Property.Create<int?>("LoopCount", LoopCount));
            properties.Add(Property.Create<TimeSpan?>("IterationInterval", IterationInterval)); // Interval time
            // TotalDuration is not mapped to the database, yet it is still extracted and diffed. A
            // value set by sequence validation therefore shows up here even though it is not
            // stored.
            properties.Add(Property.Create<TimeSpan?>("TotalDuration", TotalDuration)); // Total time
            properties.Add(Property.Create<bool?>("BackGroundShake", BackGroundShake));
            properties.Add(Property.Create<bool?>("IsContinuousShake", IsContinuousShake));
            properties.Add(Property.Create<TimeSpan?>("ShakeOnTime", ShakeOnTime));
            properties.Add(Property.Create<TimeSpan?>("ShakeOffTime", ShakeOffTime));
            properties.Add(Property.Create<ShakeSpeed?>("ShakeSpeed", ShakeSpeed));
            properties.Add(Property.Create<ShakingForce?>("ShakeForce", ShakeForce));            
            // ShakeFrequency has no constructor default, so a new step extracts it as null.
            properties.Add(Property.Create<int?>("ShakeFrequency", ShakeFrequency));

            return properties;
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        /// <exception cref="ArgumentException">A parameter can not be null.</exception>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is let through to EntityDiff. Any other type that is not a KineticLoopStep
            // throws.
            if ((other != null) && !(other is KineticLoopStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(KineticLoopStep).Name), "other");
            }

            return EntityDiff(other as KineticLoopStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(KineticLoopStep other)
        {
            // This resolves to GeneralReaderProtocolStep.EntityDiff, which returns the
            // ProtocolStep differences that these entries are appended to. With a null other only
            // those are returned.
            IList<IDiffProperty> properties = base.EntityDiff(other);
            if (other != null)
            {
                // The type argument is the underlying non-nullable type while the values are
                // nullable. Keys and order match Extract.
                properties.Add(DiffProperty.Create<int>("LoopCount", LoopCount, other.LoopCount));
                properties.Add(DiffProperty.Create<TimeSpan>("IterationInterval", IterationInterval, other.IterationInterval));// Interval time
                properties.Add(DiffProperty.Create<TimeSpan>("TotalDuration", TotalDuration, other.TotalDuration)); // Total duration
                properties.Add(DiffProperty.Create<bool>("BackGroundShake", BackGroundShake, other.BackGroundShake));
                properties.Add(DiffProperty.Create<bool>("IsContinuousShake", IsContinuousShake, other.IsContinuousShake));
                properties.Add(DiffProperty.Create<TimeSpan>("ShakeOnTime", ShakeOnTime, other.ShakeOnTime));
                properties.Add(DiffProperty.Create<TimeSpan>("ShakeOffTime", ShakeOffTime, other.ShakeOffTime));
                properties.Add(DiffProperty.Create<ShakeSpeed>("ShakeSpeed", ShakeSpeed, other.ShakeSpeed));
                properties.Add(DiffProperty.Create<ShakingForce>("ShakeForce", ShakeForce, other.ShakeForce));                
                properties.Add(DiffProperty.Create<int>("ShakeFrequency", ShakeFrequency, other.ShakeFrequency));
            }

            return properties;
        }
    }
}
