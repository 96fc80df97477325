/*
 * Defines the step that reports mean, CV and SD. It adds no fields of its own, so extraction is
 * inherited and diffing only adds a type check before delegating to the base class.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Average, SD, CV calculation step.
    /// </summary>
    public class AverageSDCVStep : GeneralResultStep, IExtendedEntity<AverageSDCVStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AverageSDCVStep"/> class.
        /// </summary>
        public AverageSDCVStep()
        {
            this.Type = StepType.AverageSDCV;
            // Preset in the order Mean, CV, SD; a caller can still replace the list after
            // construction.
            this.ResultFields = new List<ResultField>() { ResultField.Mean, ResultField.CV, ResultField.SD };
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null && !(other is AverageSDCVStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(AverageSDCVStep).Name), "other");
            return this.EntityDiff(other as AverageSDCVStep);
        }

        public IList<IDiffProperty> EntityDiff(AverageSDCVStep other)
        {
            return base.EntityDiff(other);
        }
    }
}
