using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{

    /// <summary>
    /// A measurement step for preforming luminescence measurement then retrieving a spectrum.
    /// </summary>
    public class LuminometricSpectrumMeasurementStep : MeasurementStep, IExtendedEntity<LuminometricSpectrumMeasurementStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LuminometricSpectrumMeasurementStep"/> class so that it can be loaded from the datastore.
        /// </summary>
        public LuminometricSpectrumMeasurementStep()
        {
            // The fluorometric steps start with UnSpecified, but this step sets TechnologyType to
            // Non.
            Type = StepType.LuminometricSpectrumMeasurementStep;
            TechnologyType = FilterTechnologyTypes.Non;
        }

        /// <summary>
        /// Gets or sets the dynamic range.
        /// </summary>
        /// <value>
        /// The dynamic range.
        /// </value>
        public DynamicRangeType DynamicRange { get; set; }

        /// <summary>
        /// Gets or sets the start wavelength.
        /// </summary>
        /// <value>
        /// The start wavelength.
        /// </value> 
        public int StartWavelength { get; set; }

        /// <summary>
        /// Gets or sets the end wavelength.
        /// </summary>
        /// <value>
        /// The end wavelength.
        /// </value>
        public int EndWavelength { get; set; }

        /// <summary>
        /// Gets or sets the step size.
        /// </summary>
        /// <value>
        /// The step size.
        /// </value>        
        public int StepSize { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            // The base properties come first and the four spectrum settings are appended after
            // them.
            IList<IProperty> properties = base.Extract();

            // This DynamicRange is declared on this class and is separate from those on the other
            // step classes.
            properties.Add(Property.Create<DynamicRangeType>("DynamicRange", DynamicRange));
            // The scan settings are plain ints, unlike the nullable ones on
            // FluorometricSpectrumMeasurementStep. A new step therefore extracts 0 for start, end
            // and step size rather than null.
            properties.Add(Property.Create<int>("StartWavelength", StartWavelength));
            properties.Add(Property.Create<int>("EndWavelength", EndWavelength));
            properties.Add(Property.Create<int>("StepSize", StepSize));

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
            // Null is let through to EntityDiff. Any other type that is not a
            // LuminometricSpectrumMeasurementStep throws.
            if ((other != null) && !(other is LuminometricSpectrumMeasurementStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(LuminometricSpectrumMeasurementStep).Name), "other");
            }

            return EntityDiff(other as LuminometricSpectrumMeasurementStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(LuminometricSpectrumMeasurementStep other)
        {
            IList<IDiffProperty> properties = base.EntityDiff(other);

            // With a null other only the base differences are returned. This step has no
            // collections, so nothing is recorded against null.
            if (other != null)
            {
                properties.Add(DiffProperty.Create<DynamicRangeType>("DynamicRange", DynamicRange, other.DynamicRange));
                properties.Add(DiffProperty.Create<int>("StartWavelength", StartWavelength, other.StartWavelength));
                properties.Add(DiffProperty.Create<int>("EndWavelength", EndWavelength, other.EndWavelength));
                properties.Add(DiffProperty.Create<int>("StepSize", StepSize, other.StepSize));
            }

            return properties;
        }
    }
}
