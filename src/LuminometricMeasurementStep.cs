using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A measurement step for preforming luminescence measurements.
    /// </summary>
    public class LuminometricMeasurementStep : MeasurementStep, IExtendedEntity<LuminometricMeasurementStep>
    {
        /// <summary>
        /// Extracts the entity into a list of properties.
        /// </summary>
        /// <returns>
        /// List of properties collected from entity.
        /// </returns>
        public override IList<IProperty> Extract()
        {
            // The base properties come first and this step's settings and collections are appended
            // after them.
            IList<IProperty> properties = base.Extract();

            // This DynamicRange is declared on this class. It is separate from the one on
            // FluorometricMeasurementStep, which is another branch under MeasurementStep.
            properties.Add(Property.Create<DynamicRangeType>("DynamicRange", DynamicRange));
            properties.Add(Property.Create<LuminometricDynamicRangeType>("LuminoModuleDynamicRange", LuminoModuleDynamicRange));
            properties.Add(Property.Create<bool>("Normal", Normal));
            properties.Add(Property.Create<bool>("UseSmallerAperture", UseSmallerAperture));
            // Both collections are passed with changeToEntityReference set, the same flag used
            // when they are diffed.
            properties.Add(Property.Create<LuminometricFilter>("Filters", Filters, changeToEntityReference: true));
            properties.Add(Property.Create<LuminometricWavelength>("Wavelengths", Wavelengths, changeToEntityReference: true));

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
            // LuminometricMeasurementStep throws.
            if ((other != null) && !(other is LuminometricMeasurementStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(LuminometricMeasurementStep).Name), "other");
            }

            return EntityDiff(other as LuminometricMeasurementStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public IList<IDiffProperty> EntityDiff(LuminometricMeasurementStep other)
        {
            IList<IDiffProperty> properties = base.EntityDiff(other);

            if (other != null)
            {
                properties.Add(DiffProperty.Create<DynamicRangeType>("DynamicRange", DynamicRange, other.DynamicRange));
                properties.Add(DiffProperty.Create<LuminometricDynamicRangeType>("LuminoModuleDynamicRange", LuminoModuleDynamicRange, other.LuminoModuleDynamicRange));
                properties.Add(DiffProperty.Create<bool>("Normal", Normal, other.Normal));
                properties.Add(DiffProperty.Create<bool>("UseSmallerAperture", UseSmallerAperture, other.UseSmallerAperture));
                properties.Add(DiffProperty.Create<LuminometricFilter>("Filters", Filters, other.Filters, changeToEntityReference: true));
                properties.Add(DiffProperty.Create<LuminometricWavelength>("Wavelengths", Wavelengths, other.Wavelengths, changeToEntityReference: true));
            }
            else
            {
                // With a null other the scalar settings are skipped. Both collections are still
                // recorded against null, so they appear in the result either way.
                properties.Add(DiffProperty.Create<LuminometricFilter>("Filters", Filters, null, changeToEntityReference: true));
                properties.Add(DiffProperty.Create<LuminometricWavelength>("Wavelengths", Wavelengths, null, changeToEntityReference: true));
            }

            return properties;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LuminometricMeasurementStep"/> class so that it can be loaded from the datastore.
        /// </summary>
        public LuminometricMeasurementStep()
        {
            // Both lists start empty, so a new step extracts and diffs empty collections rather
            // than null.
            Type = StepType.LuminometricMeasurementStep;
            Filters = new List<LuminometricFilter>();
            Wavelengths = new List<LuminometricWavelength>();
        }

        /// <summary>
        /// Gets or sets the dynamic range.
        /// </summary>
        /// <value>
        /// The dynamic range.
        /// </value>
        public DynamicRangeType DynamicRange { get; set; }

        /// <summary>
        /// Gets or sets the luminometric dynamic range.
        /// </summary>
        /// <value>
        /// The luminometric dynamic range.
        /// </value>
        public LuminometricDynamicRangeType LuminoModuleDynamicRange { get; set; }

        /// <summary>
        /// Gets or sets the Normal.
        /// </summary>
        /// <value>
        /// The Normal.
        /// </value>
        public bool Normal { get; set; }

        /// <summary>
        /// Gets or sets the Smaller Aperture.
        /// </summary>
        /// <value>
        /// The SmallerAperture.
        /// </value>
        public bool UseSmallerAperture { get; set; }

        /// <summary>
        /// Gets or sets the Filters.
        /// </summary>
        /// <value>
        /// The Filters.
        /// </value>
        public virtual List<LuminometricFilter> Filters { get; set; }

        /// <summary>
        /// Gets or sets the Wavelengthss.
        /// </summary>
        /// <value>
        /// The Wavelengths.
        /// </value>
        public virtual List<LuminometricWavelength> Wavelengths { get; set; }
    }
}
