/*
 * Marks a reduction step as multipoint. It has no fields of its own, inherits Extract, and defers
 * its comparison to ReductionStep after restricting the argument to this type.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class MultipointReductionStep : ReductionStep, IExtendedEntity<MultipointReductionStep>
    {
        #region IExtendedEntityCollector Aggregator

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // A KineticReductionStep argument is rejected here although both classes derive
                // from ReductionStep.
                if ((other is MultipointReductionStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(MultipointReductionStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as MultipointReductionStep);
        }

        public IList<IDiffProperty> EntityDiff(MultipointReductionStep other)
        {
            return base.EntityDiff(other);
        }
        #endregion

        public MultipointReductionStep()
        {
            Type = StepType.MultipointReduction;
        }
    }
}
