using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Reduction step entity
    /// </summary>
    public class ReductionStep : ResultStep, IExtendedEntity<ReductionStep>
    {
        /// <summary>
        /// Gets or sets the type of the calculation.
        /// </summary>
        /// <value>The type of the calculation.</value>
        public CalculationType CalculationType { get; set; }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            // No constructor here sets Type, so it comes from the base class or from a subclass
            // such as SpectralReductionStep. CalculationType is a non-nullable enum and is always
            // recorded, holding the enum's default when never set.
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("CalculationType", CalculationType));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null passes through. Only a non-null object of another type throws.
            if (other != null && !(other is ReductionStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(ReductionStep).Name), "other");
            }

            return EntityDiff(other as ReductionStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(ReductionStep other)
        {
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            // CalculationType is compared only when there is a counterpart. Subclasses call this
            // method first, so their own entries come after it.
            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("CalculationType", CalculationType, other.CalculationType));
            }

            return diffProp;
        }
    }
}
