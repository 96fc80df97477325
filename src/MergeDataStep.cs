/*
 * A general result step that holds a list of other steps, started empty by the constructor.
 * Extract and EntityDiff add that list after the GeneralResultStep properties.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class MergeDataStep : GeneralResultStep, IExtendedEntity<MergeDataStep>
    {
        #region Further Reader specific Properties
        public List<Step> Steps { get; set; }
        #endregion

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            IList<IProperty> Props = base.Extract();
            // The Steps list is reported with the false flag, as the other step and well
            // references are.
            Props.Add(Property.Create<Step>("Steps", Steps, false));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is MergeDataStep) == false)
                {
                    throw new ArgumentException(
                        String.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(MergeDataStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as MergeDataStep);
        }

        public IList<IDiffProperty> EntityDiff(MergeDataStep other)
        {
            IList<IDiffProperty> Props = base.EntityDiff(other);
            if (other != null)
            {
                // With a null other the Steps list is left out, leaving only the base comparison.
                Props.Add(DiffProperty.Create<Step>("Steps", Steps, other.Steps, false));
            }

            return Props;
        }
        #endregion

        public MergeDataStep()
        {
            Type = StepType.MergeData;
            this.Steps = new List<Step>();
        }
    }
}
