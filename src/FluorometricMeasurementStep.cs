using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A measurement step for preforming measurement then retrieving fluorescence.
    /// </summary>
    public abstract class FluorometricMeasurementStep : MeasurementStep, IExtendedEntity<FluorometricMeasurementStep>
    {
        /// <summary>
        /// The data collection method.
        /// </summary>
        public ReadingType Reading
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bandwidth of the excitation filter.
        /// </summary>
        /// <value>
        /// The excitation filter bandwidth.
        /// </value>
        public BandwidthSelection ExcitationBandwidth { get; set; }

        /// <summary>
        /// Gets or sets the emission filter bandwidth.
        /// </summary>
        /// <value>
        /// The emission filter bandwidth.
        /// </value>
        public BandwidthSelection EmissionBandwidth { get; set; }

        /// <summary>
        /// Gets or sets the dynamic range.
        /// </summary>
        /// <value>
        /// The dynamic range.
        /// </value>
        public DynamicRangeType DynamicRange { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            // The base properties come first and this step's four are appended after them, so the
            // list runs from the base type down.
            IList<IProperty> properties = base.Extract();

            // The keys are string literals, so renaming a property does not rename its key.
            properties.Add(Property.Create<ReadingType>("Reading", Reading));
            properties.Add(Property.Create<BandwidthSelection>("ExcitationBandwidth", ExcitationBandwidth));
            properties.Add(Property.Create<BandwidthSelection>("EmissionBandwidth", EmissionBandwidth));
            properties.Add(Property.Create<DynamicRangeType>("DynamicRange", DynamicRange));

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
            // A null other passes this check and goes on to EntityDiff. Only a non-null value of
            // another type is rejected. The && stops before other.GetType() is reached on null.
            if ((other != null) && !(other is FluorometricMeasurementStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FluorometricMeasurementStep).Name), "other");
            }

            // as turns null into null, so the null case reaches EntityDiff unchanged.
            return EntityDiff(other as FluorometricMeasurementStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(FluorometricMeasurementStep other)
        {
            IList<IDiffProperty> properties = base.EntityDiff(other);
            // With a null other only the base differences are returned. These four fields are
            // compared only against a real step.
            if (other != null)
            {
                properties.Add(DiffProperty.Create("Reading", Reading, other.Reading));
                properties.Add(DiffProperty.Create("ExcitationBandwidth", ExcitationBandwidth, other.ExcitationBandwidth));
                properties.Add(DiffProperty.Create("EmissionBandwidth", EmissionBandwidth, other.EmissionBandwidth));
                properties.Add(DiffProperty.Create("DynamicRange", DynamicRange, other.DynamicRange));
            }

            return properties;
        }
    }
}
