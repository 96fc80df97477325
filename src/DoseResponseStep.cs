/*
 * Extends the curve-fit step with an optional maximum-value switch and a list of EDValue entries,
 * which the constructor starts empty. Extract and EntityDiff each call their base first and then
 * append these two properties, so the curve-fit fields come before them.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class DoseResponseStep : CurveFitStep, IExtendedEntity<DoseResponseStep>
    {
        #region Further Reader specific Properties    
        public Nullable<bool> UseMaximumValue { get; set; }
        public virtual List<EDValue> EDValues { get; set; }
        #endregion

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            IList<IProperty> Props = base.Extract();
            Props.Add(Property.Create<Nullable<bool>>("UseMaximumValue", UseMaximumValue));
            Props.Add(Property.Create<EDValue>("EDValues", EDValues, true));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is DoseResponseStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(DoseResponseStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as DoseResponseStep);
        }

        public IList<IDiffProperty> EntityDiff(DoseResponseStep other)
        {
            IList<IDiffProperty> Props = base.EntityDiff(other);
            if (other != null)
            {
                // UseMaximumValue is nullable, so the comparison is created with the underlying
                // bool as type argument while the nullable values are passed.
                Props.Add(DiffProperty.Create<bool>("UseMaximumValue", UseMaximumValue, other.UseMaximumValue));
                Props.Add(DiffProperty.Create<EDValue>("EDValues", EDValues, other.EDValues, true));
            }
            else
            {
                // Unlike the scalar field, the EDValues list is still paired when other is null,
                // against null. A comparison with no other step therefore still covers the entries
                // this step holds.
                Props.Add(DiffProperty.Create<EDValue>("EDValues", EDValues, null, true));
            }

            return Props;
        }
        #endregion

        public DoseResponseStep()
        {
            Type = StepType.DoseResponse;
            this.EDValues = new List<EDValue>();
        }
    }
}
