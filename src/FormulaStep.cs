/*
 * Gives a result step a list of FormulaVariable entries, created empty in the constructor, and
 * adds that list to the inherited property snapshot and comparison. CustomFormulaStep calls these
 * methods as its base before appending its own formula.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class FormulaStep : ResultStep, IExtendedEntity<FormulaStep>
    {
        public virtual List<FormulaVariable> Variables { get; set; }

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            IList<IProperty> Props = base.Extract();
            Props.Add(Property.Create<FormulaVariable>("Variables", Variables, true));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // The is test also accepts subclasses. A FormulaStep compared with a
                // CustomFormulaStep passes, and only the fields known at this level are compared.
                if ((other is FormulaStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FormulaStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as FormulaStep);
        }

        public IList<IDiffProperty> EntityDiff(FormulaStep other)
        {
            IList<IDiffProperty> Props = base.EntityDiff(other);
            if (other != null)
            {
                Props.Add(DiffProperty.Create<FormulaVariable>("Variables", Variables, other.Variables, true));
            }
            else
            {
                // With no other step the variables are paired against null rather than skipped.
                Props.Add(DiffProperty.Create<FormulaVariable>("Variables", Variables, null, true));
            }

            return Props;
        }
        #endregion

        public FormulaStep()
        {
            this.Variables = new List<FormulaVariable>();
        }
    }
}
