using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Basic caclulation task (multiply/division/maximum/minimum/subtract/addition).
    /// </summary>
    public class BasicCalculationStep : ReductionStep, IExtendedEntity<BasicCalculationStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasicCalculationStep"/> class.
        /// </summary>
        public BasicCalculationStep()
        {
            // Set after the base constructor has run, so this type tag replaces anything the base
            // assigned.
            this.Type = StepType.BasicCalculation;
        }

        /// <summary>
        /// Gets or sets the first data source A.
        /// </summary>
        /// <value>
        /// The first data source A.
        /// </value>
        public Step DataSourceA { get; set; }

        /// <summary>
        /// Gets or sets the second data source B.
        /// </summary>
        /// <value>
        /// The second data source B.
        /// </value>
        public Step DataSourceB { get; set; }

        /// <summary>
        /// Gets or sets the excitation wavelength A.
        /// </summary>
        /// <value>
        /// The excitation wavelength A in 0.1 nm.
        /// </value>
        public int? ExcitationWavelengthA { get; set; }

        /// <summary>
        /// Gets or sets the emission wavelength A.
        /// </summary>
        /// <value>
        /// The emission wavelength A in 0.1 nm.
        /// </value>
        public int? EmissionWavelengthA { get; set; }

        /// <summary>
        /// Gets or sets the excitation wavelength B.
        /// </summary>
        /// <value>
        /// The excitation wavelength B in 0.1 nm.
        /// </value>
        public int? ExcitationWavelengthB { get; set; }

        /// <summary>
        /// Gets or sets the emission wavelength B.
        /// </summary>
        /// <value>
        /// The emission wavelength B in 0.1 nm.
        /// </value>
        public int? EmissionWavelengthB { get; set; }

        /// <summary>
        /// Gets or sets the factor which apply to the second data set.
        /// </summary>
        public double? Factor { get; set; }

        /// <summary>
        /// Adds the two sources and five settings after the base properties, so base properties
        /// always come first in the list.
        /// </summary>
        public override IList<IProperty> Extract()
        {
            var properties = base.Extract();
            // The step references carry a false flag, as they also do in EntityDiff; keep the two
            // calls in step if one changes.
            properties.Add(Property.Create("DataSourceA", DataSourceA, false));
            properties.Add(Property.Create("DataSourceB", DataSourceB, false));
            // Wavelengths are whole tenths of a nanometre, so 4500 means 450.0 nm; null means the
            // value is unset.
            properties.Add(Property.Create("ExcitationWavelengthA", this.ExcitationWavelengthA));
            properties.Add(Property.Create("EmissionWavelengthA", this.EmissionWavelengthA));
            properties.Add(Property.Create("ExcitationWavelengthB", this.ExcitationWavelengthB));
            properties.Add(Property.Create("EmissionWavelengthB", this.EmissionWavelengthB));
            properties.Add(Property.Create("Factor", this.Factor));
            return properties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null argument passes through and yields only the base diffs; any other type throws
            // ArgumentException.
            if (other != null && !(other is BasicCalculationStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(BasicCalculationStep).Name), "other");
            return this.EntityDiff(other as BasicCalculationStep);
        }

        public IList<IDiffProperty> EntityDiff(BasicCalculationStep other)
        {
            var result = base.EntityDiff(other);
            // Without another step, only the base diffs are returned.
            if (other != null)
            {
                // Step references go through AddStepPropertyDiffs rather than DiffProperty.Create,
                // unlike the scalar values below.
                result.AddStepPropertyDiffs("DataSourceA", this.DataSourceA, other.DataSourceA, false);
                result.AddStepPropertyDiffs("DataSourceB", this.DataSourceB, other.DataSourceB, false);

                result.Add(DiffProperty.Create("ExcitationWavelengthA", this.ExcitationWavelengthA, other.ExcitationWavelengthA));
                result.Add(DiffProperty.Create("EmissionWavelengthA", this.EmissionWavelengthA, other.EmissionWavelengthA));
                result.Add(DiffProperty.Create("ExcitationWavelengthB", this.ExcitationWavelengthB, other.ExcitationWavelengthB));
                result.Add(DiffProperty.Create("EmissionWavelengthB", this.EmissionWavelengthB, other.EmissionWavelengthB));

                // Factor is a nullable double; it is compared like the other scalar settings.
                result.Add(DiffProperty.Create("Factor", this.Factor, other.Factor));
            }
            return result;
        }
    }
}
