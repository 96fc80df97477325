using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A measurement step for preforming measurement then retrieving a spectrum.
    /// </summary>
    public class FluorometricSpectrumMeasurementStep : FluorometricMeasurementStep, IExtendedEntity<FluorometricSpectrumMeasurementStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FluorometricSpectrumMeasurementStep"/> class so that it can be loaded from the datastore.
        /// </summary>
        public FluorometricSpectrumMeasurementStep()
        {
            // TechnologyType starts unspecified, as in the multi-wavelength step.
            Type = StepType.FluorometricSpectrumMeasurementStep;
            TechnologyType = FilterTechnologyTypes.UnSpecified;
        }

        /// <summary>
        /// The possible wavelength types for a fixed wavelength.
        /// </summary>
        public WavelengthType? FixedWavelengthType
        {
            // All five scan settings are nullable and start null on a new step. Nothing in this
            // class gives them a default.
            get;
            set;
        }

        /// <summary>
        /// The possible fixed wavelength.
        /// </summary>
        public int? FixedWavelength
        {
            get;
            set;
        }

        /// <summary>
        /// The start wavelength during spectral scan.
        /// </summary>
        public int? StartWavelength
        {
            get;
            set;
        }

        /// <summary>
        /// The end wavelength during spectral scan.
        /// </summary>
        public int? EndWavelength
        {
            get;
            set;
        }

        /// <summary>
        /// The wavelength step size during spectral scan.
        /// </summary>
        public int? StepSize
        {
            get;
            set;
        }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            IList<IProperty> properties = base.Extract();

            // Each value is created with its nullable type, so unset settings reach
            // Property.Create as null.
            properties.Add(Property.Create<WavelengthType?>("FixedWavelengthType", FixedWavelengthType));
            properties.Add(Property.Create<int?>("FixedWavelength", FixedWavelength));
            properties.Add(Property.Create<int?>("StartWavelength", StartWavelength));
            properties.Add(Property.Create<int?>("EndWavelength", EndWavelength));
            properties.Add(Property.Create<int?>("StepSize", StepSize));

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
            // FluorometricSpectrumMeasurementStep throws.
            if ((other != null) && !(other is FluorometricSpectrumMeasurementStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FluorometricSpectrumMeasurementStep).Name), "other");
            }

            return EntityDiff(other as FluorometricSpectrumMeasurementStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(FluorometricSpectrumMeasurementStep other)
        {
            IList<IDiffProperty> properties = base.EntityDiff(other);
            // With a null other none of the five scan settings appear in the result, only the base
            // differences.
            if (other != null)
            {
                // The type argument is the underlying non-nullable type while the values passed
                // are nullable. When adding a field, keep the key the same as in Extract.
                properties.Add(DiffProperty.Create<WavelengthType>("FixedWavelengthType", FixedWavelengthType, other.FixedWavelengthType));
                properties.Add(DiffProperty.Create<int>("FixedWavelength", FixedWavelength, other.FixedWavelength));
                properties.Add(DiffProperty.Create<int>("StartWavelength", StartWavelength, other.StartWavelength));
                properties.Add(DiffProperty.Create<int>("EndWavelength", EndWavelength, other.EndWavelength));
                properties.Add(DiffProperty.Create<int>("StepSize", StepSize, other.StepSize));
            }

            return properties;
        }
    }
}
