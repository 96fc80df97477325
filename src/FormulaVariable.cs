/*
 * Describes one named input of a formula: a result field, optional data-source step, sample and
 * replicate references, and optional emission and excitation wavelengths. Extract lists the field,
 * the wavelengths and the three references. EntityDiff compares Id, Name and all of those against
 * the other variable.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class FormulaVariable : Entity, IExtendedEntity<FormulaVariable>
    {
        public string Name { get; set; }

        public ResultField Field { get; set; }

        public virtual Step DataSourceStep { get; set; }

        public virtual Sample Sample { get; set; }

        public virtual Replicate Replicate { get; set; }
        
        public Nullable<int> EmissionWavelength { get; set; }

        public Nullable<int> ExcitationWavelength { get; set; }

        #region IExtendedEntityCollector Aggregator
        public virtual IList<IProperty> Extract()
        {
            // The three references are passed with false, the same flag used for the Wells and
            // Steps lists elsewhere, while the Variables and EDValues lists use true.
            return new List<IProperty>()
            {
                Property.Create<ResultField>("Field", Field),
                Property.Create<Nullable<int>>("EmissionWavelength", EmissionWavelength),
                Property.Create<Nullable<int>>("ExcitationWavelength", ExcitationWavelength),
                Property.Create<Step>("DataSourceStep", DataSourceStep, false),
                Property.Create<Sample>("Sample", Sample, false),
                Property.Create<Replicate>("Replicate", Replicate, false)
            };
        }

        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is FormulaVariable) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(FormulaVariable).Name),
                        "other");
                }
            }

            return EntityDiff(other as FormulaVariable);
        }

        public virtual IList<IDiffProperty> EntityDiff(FormulaVariable other)
        {
            // A null other returns an empty list. The nullable wavelengths are compared under int,
            // and the references keep the same false flag that Extract uses.
            RejectNullList Props = new RejectNullList();
            if (other != null)
            {
                Props.Add(DiffProperty.Create<Guid>("Id", Id, other.Id));
                Props.Add(DiffProperty.Create<string>("Name", Name, other.Name));
                Props.Add(DiffProperty.Create<ResultField>("Field", Field, other.Field));
                Props.Add(DiffProperty.Create<int>("EmissionWavelength", EmissionWavelength, other.EmissionWavelength));
                Props.Add(DiffProperty.Create<int>("ExcitationWavelength", ExcitationWavelength, other.ExcitationWavelength));
                Props.Add(DiffProperty.Create<Step>("DataSourceStep", DataSourceStep, other.DataSourceStep, false));
                Props.Add(DiffProperty.Create<Sample>("Sample", Sample, other.Sample, false));
                Props.Add(DiffProperty.Create<Replicate>("Replicate", Replicate, other.Replicate, false));
            }

            return Props;
        }
        #endregion
    }
}
