/*
 * Adds a single Formula string on top of the formula step's variable list. It includes that string
 * in the property snapshot and in the field-by-field comparison, after whatever the FormulaStep
 * chain produced.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class CustomFormulaStep : FormulaStep, IExtendedEntity<CustomFormulaStep>
    {
        public string Formula { get; set; }

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            // The base list already holds the inherited step properties and Variables, so Formula
            // is appended last.
            IList<IProperty> Props = base.Extract();
            Props.Add(Property.Create<string>("Formula", Formula));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is CustomFormulaStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(CustomFormulaStep).Name),
                        "other");
                }
            }

            // A null other passes the check above. EntityDiff then skips Formula, while the
            // FormulaStep comparison still pairs Variables against null.
            return this.EntityDiff(other as CustomFormulaStep);
        }

        public IList<IDiffProperty> EntityDiff(CustomFormulaStep other)
        {
            IList<IDiffProperty> Props = base.EntityDiff(other);

            if (other != null)
            {
                Props.Add(DiffProperty.Create<string>("Formula", Formula, other.Formula));
            }

            return Props;
        }
        #endregion

        public CustomFormulaStep()        
        {
            // The constructor only fixes the step kind; FormulaStep's constructor has already
            // created the empty Variables list.
            Type = StepType.CustomFormula; ;
        }
    }
}
