/*
 * Marks a result step as blank subtraction. It holds no settings of its own, so its diff is the
 * base step's diff after a type check.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Blank subtraction step.
    /// </summary>
    public class BlankSubtractionStep : GeneralResultStep, IExtendedEntity<BlankSubtractionStep>
    {
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null passes through to EntityDiff as null; a non-null object of another type throws
            // ArgumentException naming both types.
            if (other != null && !(other is BlankSubtractionStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(BlankSubtractionStep).Name), "other");
            return this.EntityDiff(other as BlankSubtractionStep);
        }

        public IList<IDiffProperty> EntityDiff(BlankSubtractionStep other)
        {
            return base.EntityDiff(other);
        }

        /// <summary>
        /// Intializes a new instance of the <see cref="BlankSubtractionStep"/> class.
        /// </summary>
        public BlankSubtractionStep()
        {
            this.Type = StepType.BlankSubtraction;
        }
    }
 }
