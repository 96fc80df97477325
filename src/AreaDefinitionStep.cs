/*
 * Represents a step that defines the plate area as a list of well locations. Extract and
 * EntityDiff extend the base results with the step type and the well list, the list passed with
 * changeToEntityReference set. Diff rejects arguments of any other class before delegating.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;

    using Platform.Domain;

    public class AreaDefinitionStep : GeneralReaderProtocolStep, IExtendedEntity<AreaDefinitionStep>, IAreaStep
    {
        /// <summary>
        /// WellLocations starts empty rather than null; DomainStepCreator replaces it with a copy
        /// of the non-empty wells when it builds this step.
        /// </summary>
        public AreaDefinitionStep()
        {
            this.WellLocations = new List<WellLocation>();
            this.Type = StepType.AreaDefinition;
        }

        public virtual List<WellLocation> WellLocations { get; set; }

        #region Metods


        public override IList<IProperty> Extract()
        {
            IList<IProperty> baseProperties = base.Extract();

            baseProperties.Add(Platform.Domain.Property.Create("Type", this.Type));
            baseProperties.Add(Platform.Domain.Property.Create("WellLocations", this.WellLocations, changeToEntityReference: true));
            return baseProperties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            var otherAreaStep = other as AreaDefinitionStep;

            if ((other != null) && (otherAreaStep == null))
            {
                throw new ArgumentException(
                    string.Format(
                        "Parameter type {0} is not supported, {1} required.",
                        other.GetType().Name,
                        typeof(AreaDefinitionStep).Name),
                    "other");
            }

            return this.EntityDiff(otherAreaStep);
        }

        public IList<IDiffProperty> EntityDiff(AreaDefinitionStep other)
        {
            var diffProperties = base.EntityDiff(other);

            // For a null counterpart only the base class entries are returned; unlike the alpha
            // step, no WellLocations entry is compared against null.
            if (other != null)
            {
                diffProperties.Add(DiffProperty.Create("Type", this.Type, other.Type));
                diffProperties.Add(
                    DiffProperty.Create("WellLocations", this.WellLocations, other.WellLocations, changeToEntityReference: true));
            }

            return diffProperties;
        }
        #endregion
    }
}
