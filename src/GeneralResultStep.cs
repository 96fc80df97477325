/*
 * Sits between ResultStep and the concrete general result steps such as graph, merge and dilution
 * correction. It adds no fields, passes Extract through unchanged, and narrows Diff to
 * GeneralResultStep before deferring to the ResultStep comparison.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public abstract class GeneralResultStep : ResultStep, IExtendedEntity<GeneralResultStep>
    {
        public GeneralResultStep() : base()
        {
        }

        #region IExtendedEntityCollector Aggregator
        public override IList<IProperty> Extract()
        {
            return base.Extract();
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // Any subclass passes this check. For example, this method accepts a MergeDataStep
                // argument even when the receiver is a GraphStep.
                if ((other is GeneralResultStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(GeneralResultStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as GeneralResultStep);
        }

        public IList<IDiffProperty> EntityDiff(GeneralResultStep other)
        {
            return base.EntityDiff(other);
        }
        #endregion
    }
}
