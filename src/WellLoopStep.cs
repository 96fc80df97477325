using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines a WellLoopStep.
    /// </summary>
    public class WellLoopStep : GeneralReaderProtocolStep, IExtendedEntity<WellLoopStep>
    {
        /// <summary>
        /// The explicit base() call is the same as the implicit one; the base runs before the type
        /// tag is set.
        /// </summary>
        public WellLoopStep() : base()
        {
            this.Type = StepType.WellLoop;
        }

        /// <summary>
        /// Extract the property set of the entity into a list of IProperty
        /// </summary>
        /// <returns>List of properties.</returns>
        public override IList<IProperty> Extract()
        {
            // Base properties come first, then BlockInterval and WellCount are appended in that
            // order.
            IList<IProperty> result = base.Extract();
            result.Add(Property.Create("BlockInterval", this.BlockInterval));
            result.Add(Property.Create("WellCount", this.WellCount));
            return result;
        }

        /// <summary>
        /// Given another IExtendedEntity, return the list IDiffProperty between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null argument passes through and yields only the base diffs; any other type throws
            // ArgumentException.
            if ((other != null) && !(other is WellLoopStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(WellLoopStep).Name), "other");

            return this.EntityDiff(other as WellLoopStep);
        }

        /// <summary>
        /// give another entity, return the list of diff properties between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> EntityDiff(WellLoopStep other)
        {
            // The base diff is taken even when other is null, so the result is never null.
            var result = base.EntityDiff(other);
            if (other != null)
            {
                // Both values are nullable; a null is compared as it stands, not replaced by a
                // default.
                result.Add(DiffProperty.Create("BlockInterval", this.BlockInterval, other.BlockInterval));
                result.Add(DiffProperty.Create("WellCount", this.WellCount, other.WellCount));
            }
            return result;
        }

        /// <summary>
        /// Block interval time for to measure the entire plate. Nullable if : numBlocks > 1.
        /// </summary>
        public Nullable<TimeSpan> BlockInterval { get; set; }

        /// <summary>
        /// The number of wells to be measured.
        /// </summary>
        public Nullable<short> WellCount { get; set; }
    }
}
