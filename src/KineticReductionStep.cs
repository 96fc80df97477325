/*
 * Adds the kinetic settings of a reduction step. These are reaction type, rate unit and change
 * type, a set of reading and range numbers, the interpolation, zero-base and from-beginning
 * switches, a kinetic window and a change value. Every setting is nullable, so an unset value is
 * kept apart from zero or false. Extract and EntityDiff append them after the ReductionStep
 * properties; the constructor only fixes the step kind.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class KineticReductionStep : ReductionStep, IExtendedEntity<KineticReductionStep>
    {
        #region Further Reader specific Properties
        /// <summary>
        /// The property names match their enum types. In type contexts such as
        /// Nullable&lt;ReactionType&gt; the name still resolves to the enum type.
        /// </summary>
        public Nullable<ReactionType> ReactionType { get; set; }
        public Nullable<KineticRateUnit> RateUnit { get; set; }
        public Nullable<KineticChangeType> KineticChangeType { get; set; }
        public Nullable<int> ReadingsBegin { get; set; }
        public Nullable<int> ReadingsEnd { get; set; }
        public Nullable<bool> FromBeginning { get; set; }
        public Nullable<int> Reading { get; set; }
        public Nullable<int> NumberOfReadings { get; set; }
        public Nullable<bool> InterpolateTime { get; set; }
        public Nullable<bool> UseZeroBase { get; set; }
        public Nullable<int> KineticWindow { get; set; }
        public Nullable<double> ChangeValue { get; set; }
        #endregion

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            // Extract appends UseZeroBase and InterpolateTime before NumberOfReadings, whereas
            // EntityDiff lists NumberOfReadings first. The two lists share names but not
            // positions.
            IList<IProperty> Props = base.Extract();
            Props.Add(Property.Create<Nullable<ReactionType>>("ReactionType", ReactionType));
            Props.Add(Property.Create<Nullable<KineticRateUnit>>("RateUnit", RateUnit));
            Props.Add(Property.Create<Nullable<KineticChangeType>>("KineticChangeType", KineticChangeType));
            Props.Add(Property.Create<Nullable<int>>("ReadingsBegin", ReadingsBegin));
            Props.Add(Property.Create<Nullable<int>>("ReadingsEnd", ReadingsEnd));
            Props.Add(Property.Create<Nullable<bool>>("FromBeginning", FromBeginning));
            Props.Add(Property.Create<Nullable<int>>("Reading", Reading));
            Props.Add(Property.Create<Nullable<bool>>("UseZeroBase", UseZeroBase));
            Props.Add(Property.Create<Nullable<bool>>("InterpolateTime", InterpolateTime));
            Props.Add(Property.Create<Nullable<int>>("NumberOfReadings", NumberOfReadings));
            Props.Add(Property.Create<Nullable<int>>("KineticWindow", KineticWindow));
            Props.Add(Property.Create<Nullable<double>>("ChangeValue", ChangeValue));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                // A MultipointReductionStep is rejected here although both classes derive from
                // ReductionStep.
                if ((other is KineticReductionStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(KineticReductionStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as KineticReductionStep);
        }

        public IList<IDiffProperty> EntityDiff(KineticReductionStep other)
        {
            IList<IDiffProperty> Props = base.EntityDiff(other);
            // With a null other only the ReductionStep comparison is returned, and none of the
            // twelve kinetic settings are paired.
            if (other != null)
            {
                // Each nullable setting is compared under its underlying type. For example, a
                // ChangeValue of 0.5 against a step with none passes 0.5 and null to a double
                // comparison.
                Props.Add(DiffProperty.Create<ReactionType>("ReactionType", ReactionType, other.ReactionType));
                Props.Add(DiffProperty.Create<KineticRateUnit>("RateUnit", RateUnit, other.RateUnit));
                Props.Add(DiffProperty.Create<KineticChangeType>("KineticChangeType", KineticChangeType, other.KineticChangeType));
                Props.Add(DiffProperty.Create<int>("ReadingsBegin", ReadingsBegin, other.ReadingsBegin));
                Props.Add(DiffProperty.Create<int>("ReadingsEnd", ReadingsEnd, other.ReadingsEnd));
                Props.Add(DiffProperty.Create<bool>("FromBeginning", FromBeginning, other.FromBeginning));
                Props.Add(DiffProperty.Create<int>("Reading", Reading, other.Reading));
                Props.Add(DiffProperty.Create<int>("NumberOfReadings", NumberOfReadings, other.NumberOfReadings));
                Props.Add(DiffProperty.Create<bool>("UseZeroBase", UseZeroBase, other.UseZeroBase));
                Props.Add(DiffProperty.Create<bool>("InterpolateTime", InterpolateTime, other.InterpolateTime));
                Props.Add(DiffProperty.Create<int>("KineticWindow", KineticWindow, other.KineticWindow));
                Props.Add(DiffProperty.Create<double>("ChangeValue", ChangeValue, other.ChangeValue));
            }

            return Props;
        }
        #endregion

        public KineticReductionStep()
        {
            Type = StepType.KineticReduction;
        }
    }
}
