using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A measurement step for preforming fluorescence measurements.
    /// </summary>
    public class FluorometricMultiWLMeasurementStep : FluorometricMeasurementStep, IExtendedEntity<FluorometricMultiWLMeasurementStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FluorometricMultiWLMeasurementStep"/> class so that it can be loaded from the datastore.
        /// </summary>
        public FluorometricMultiWLMeasurementStep()
        {
            // Type fixes the step kind for this class, and TechnologyType starts unspecified.
            Type = StepType.FluorometricMultiWLMeasurementStep;
            TechnologyType = FilterTechnologyTypes.UnSpecified;
            // The list starts empty, so a new step extracts and diffs an empty collection rather
            // than null.
            Wavelengths = new List<FluorometricWavelengthPair>();
        }

        /// <summary>
        /// Gets or sets the wavelength pairs.
        /// </summary>
        /// <value>
        /// The wavelength pairs.
        /// </value>
        public virtual List<FluorometricWavelengthPair> Wavelengths { get; set; }

        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            IList<IProperty> properties = base.Extract();

            // The pairs are passed with changeToEntityReference set, the same flag used when they
            // are diffed below.
            properties.Add(Property.Create<FluorometricWavelengthPair>("Wavelengths", Wavelengths, changeToEntityReference: true));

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
            // FluorometricMultiWLMeasurementStep throws.
            if ((other != null) && !(other is FluorometricMultiWLMeasurementStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FluorometricMultiWLMeasurementStep).Name), "other");
            }

            return EntityDiff(other as FluorometricMultiWLMeasurementStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(FluorometricMultiWLMeasurementStep other)
        {
            IList<IDiffProperty> properties = base.EntityDiff(other);

            // Unlike the scalar fields of the base types, the wavelength list is recorded even
            // without an other step. In that case it is compared against null, so it appears in
            // the result either way.
            if (other != null)
            {
                properties.Add(DiffProperty.Create<FluorometricWavelengthPair>("Wavelengths", Wavelengths, other.Wavelengths, changeToEntityReference: true));
            }
            else
            {
                properties.Add(DiffProperty.Create<FluorometricWavelengthPair>("Wavelengths", Wavelengths, null, changeToEntityReference: true));
            }

            return properties;
        }
    }
}
