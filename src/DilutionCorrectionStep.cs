/*
 * Marks a general result step as a dilution correction. It adds no fields and inherits Extract
 * unchanged, so its diff only narrows the accepted type before deferring entirely to the
 * GeneralResultStep comparison.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class DilutionCorrectionStep : GeneralResultStep, IExtendedEntity<DilutionCorrectionStep>
    {

        #region IExtendedEntityCollector Aggregator

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // Another kind of general result step, such as a GraphStep, fails this check even
                // though the GeneralResultStep check would accept it.
                if ((other is DilutionCorrectionStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(DilutionCorrectionStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as DilutionCorrectionStep);
        }

        public IList<IDiffProperty> EntityDiff(DilutionCorrectionStep other)
        {
            return base.EntityDiff(other);
        }
        #endregion

        public DilutionCorrectionStep()
        {
            Type = StepType.DilutionCorrection;
        }
    }
}
