/*
 * Describes a graph result step. Its settings are the graph and axis titles, the X-axis content,
 * two label switches, a readings string, the list of wells and optional emission and excitation
 * wavelengths. Extract and EntityDiff start from the GeneralResultStep results and append these
 * fields in a fixed order, with Wells last. The constructor sets the step kind and an empty Wells
 * list.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;
using System;

namespace Brimerel.MIP.Reader.Domain
{
    public class GraphStep : GeneralResultStep, IExtendedEntity<GraphStep>
    {
        #region Further Reader specific Properties        
        public string GraphTitle { get; set; }
        public string XTitle { get; set; }
        public string YTitle { get; set; }
        public Nullable<AxisContent> XAxisContent { get; set; }        
        public Nullable<bool> LabelShowWell { get; set; }
        public Nullable<bool> LabelShowSampleName { get; set; }
        public string Readings { get; set; }
        public virtual List<Well> Wells { get; set; }
        public Nullable<int> EmissionWavelength { get; set; }
        public Nullable<int> ExcitationWavelength { get; set; }
        #endregion

        #region IExtendedEntityCollector Aggregator

        public override IList<IProperty> Extract()
        {
            // The base list comes through the result-step chain unchanged, so the graph settings
            // follow the shared result-step properties.
            IList<IProperty> Props = base.Extract();
            Props.Add(Property.Create<string>("GraphTitle", GraphTitle));
            Props.Add(Property.Create<string>("XTitle", XTitle));
            Props.Add(Property.Create<string>("YTitle", YTitle));
            Props.Add(Property.Create<Nullable<AxisContent>>("XAxisContent", XAxisContent));
            Props.Add(Property.Create<Nullable<bool>>("LabelShowWell", LabelShowWell));
            Props.Add(Property.Create<Nullable<bool>>("LabelShowSampleName", LabelShowSampleName));
            Props.Add(Property.Create<string>("Readings", Readings));
            Props.Add(Property.Create<Nullable<int>>("EmissionWavelength", EmissionWavelength));
            Props.Add(Property.Create<Nullable<int>>("ExcitationWavelength", ExcitationWavelength));
            // Wells is passed with false, as the step, sample and replicate references are, and
            // comes after all scalar settings.
            Props.Add(Property.Create<Well>("Wells", Wells, false));

            return Props;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            if (other != null)
            {
                if ((other is GraphStep) == false)
                {
                    throw new ArgumentException(
                        string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(GraphStep).Name),
                        "other");
                }
            }

            return EntityDiff(other as GraphStep);
        }

        public IList<IDiffProperty> EntityDiff(GraphStep other)
        {
            IList<IDiffProperty> props = base.EntityDiff(other);
            // When other is null none of the graph fields are paired and only the base comparison
            // is returned. DoseResponseStep and FormulaStep, by contrast, still pair their lists
            // against null.
            if (other != null)
            {
                props.Add(DiffProperty.Create<string>("GraphTitle", GraphTitle, other.GraphTitle));
                props.Add(DiffProperty.Create<string>("XTitle", XTitle, other.XTitle));
                props.Add(DiffProperty.Create<string>("YTitle", YTitle, other.YTitle));
                // Nullable enum, flag and wavelength values are compared under their underlying
                // types; XAxisContent holds a Nullable<AxisContent> but is compared as
                // AxisContent.
                props.Add(DiffProperty.Create<AxisContent>("XAxisContent", XAxisContent, other.XAxisContent));
                props.Add(DiffProperty.Create<bool>("LabelShowWell", LabelShowWell, other.LabelShowWell));
                props.Add(DiffProperty.Create<bool>("LabelShowSampleName", LabelShowSampleName, other.LabelShowSampleName));
                props.Add(DiffProperty.Create<string>("Readings", Readings, other.Readings));
                props.Add(DiffProperty.Create<int>("EmissionWavelength", EmissionWavelength, other.EmissionWavelength));
                props.Add(DiffProperty.Create<int>("ExcitationWavelength", ExcitationWavelength, other.ExcitationWavelength));
                props.Add(DiffProperty.Create<Well>("Wells", Wells, other.Wells, false));
            }

            return props;
        }
        #endregion

        public GraphStep()
        {
            Type = StepType.Graph;
            // A freshly built step hands Extract and EntityDiff a list here rather than null.
            Wells = new List<Well>();
        }
    }
}
