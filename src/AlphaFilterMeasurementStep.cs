/*
 * Holds an alpha filter measurement step: its filter list plus optional timing and aperture
 * settings, layered on the shared measurement step. Extract and EntityDiff each start from the
 * base class result and append this step's own entries, with the filter list passed with
 * changeToEntityReference set. Diff only guards the argument type before delegating to EntityDiff.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;

    using Platform.Domain;

    public class AlphaFilterMeasurementStep : MeasurementStep, IExtendedEntity<AlphaFilterMeasurementStep>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Type and TechnologyType are set here so every new instance identifies as an alpha filter
        /// step, and Filters starts as an empty list rather than null, so GetDefaultWavelengths in
        /// DomainStepCreator can enumerate it directly.
        /// </summary>
        public AlphaFilterMeasurementStep()
        {
            this.Type = StepType.AlphaFilterMeasurement;
            this.TechnologyType = FilterTechnologyTypes.Alpha;
            this.Filters = new List<AlphaFilter>();
        }

        #endregion

        #region Public Properties

        public virtual List<AlphaFilter> Filters { get; set; }

        #region Measurement features
        /// <summary>
        /// Each of these four settings is nullable, so an unset value stays distinct from zero or
        /// false in Extract and in the diff.
        /// </summary>
        public TimeSpan? ExcitationTime { get; set; }

        public TimeSpan? Delay { get; set; }

        public TimeSpan? IntegrationTime { get; set; }

        public bool? UseSmallerAperture { get; set; }
        #endregion

        #endregion

        #region Public Methods and Operators

        public override IList<IProperty> Extract()
        {
            // The base list is appended to in place, so the five entries below always follow
            // whatever the base class returned.
            IList<IProperty> baseProperties = base.Extract();
            baseProperties.Add(Platform.Domain.Property.Create("ExcitationTime", this.ExcitationTime));
            baseProperties.Add(Platform.Domain.Property.Create("Delay", this.Delay));
            baseProperties.Add(Platform.Domain.Property.Create("IntegrationTime", this.IntegrationTime));
            baseProperties.Add(Platform.Domain.Property.Create("UseSmallerAperture", this.UseSmallerAperture));
            baseProperties.Add(Platform.Domain.Property.Create("Filters", this.Filters, changeToEntityReference: true));
            return baseProperties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            var otherAlphaFilterMeasurementStep = other as AlphaFilterMeasurementStep;

            if (other != null && otherAlphaFilterMeasurementStep == null)
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(AlphaFilterMeasurementStep).Name), "other");
            }

            return this.EntityDiff(otherAlphaFilterMeasurementStep);
        }

        public IList<IDiffProperty> EntityDiff(AlphaFilterMeasurementStep other)
        {
            var diffProperties = base.EntityDiff(other);
            if (other != null)
            {
                diffProperties.Add(DiffProperty.Create("ExcitationTime", this.ExcitationTime, other.ExcitationTime));
                diffProperties.Add(DiffProperty.Create("Delay", this.Delay, other.Delay));
                diffProperties.Add(DiffProperty.Create("IntegrationTime", this.IntegrationTime, other.IntegrationTime));
                diffProperties.Add(DiffProperty.Create("UseSmallerAperture", this.UseSmallerAperture, other.UseSmallerAperture));
                diffProperties.Add(DiffProperty.Create("Filters", this.Filters, other.Filters, changeToEntityReference: true));
            }
            else
            {
                // Even without a counterpart the Filters entry is still added, compared against
                // null, so the step's filters are still reported; the four timing and aperture
                // settings are skipped in that case.
                diffProperties.Add(DiffProperty.Create("Filters", this.Filters, null, changeToEntityReference: true));
            }

            return diffProperties;
        }
        #endregion
    }
}
