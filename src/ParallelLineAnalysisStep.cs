using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    ///  Parallel line analysis step entity
    /// </summary>
    public class ParallelLineAnalysisStep : GeneralResultStep, IExtendedEntity<ParallelLineAnalysisStep>
    {
        /// <summary>
        /// Gets or sets the reference data.
        /// </summary>
        /// <value>The reference data.</value>
        public ResultStep ReferenceData { get; set; }

        /// <summary>
        /// Gets or sets the research data.
        /// </summary>
        /// <value>The research data.</value>
        public ResultStep ResearchData { get; set; }

        /// <summary>
        /// Gets or sets the confidence level.
        /// </summary>
        /// <value>The confidence level.</value>
        public ConfidenceLevel? ConfidenceLevel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParallelLineAnalysisStep"/> class.
        /// </summary>
        public ParallelLineAnalysisStep()
        {
            // Type is fixed at construction, so every instance reports
            // StepType.ParallelLineAnalysis.
            Type = StepType.ParallelLineAnalysis;
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            // The base properties come first and these three are appended, so the list returned by
            // the base must accept Add.
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("ConfidenceLevel", ConfidenceLevel));
            // ReferenceData and ResearchData are created with the extra false argument, unlike
            // ConfidenceLevel.
            properties.Add(Property.Create("ReferenceData", ReferenceData, false));
            properties.Add(Property.Create("ResearchData", ResearchData, false));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null argument is let through, so base.EntityDiff still runs with null.
            if (other != null && !(other is ParallelLineAnalysisStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(ParallelLineAnalysisStep).Name), "other");
            }

            return EntityDiff(other as ParallelLineAnalysisStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(ParallelLineAnalysisStep other)
        {
            // The base diff is always computed; this type's three properties are appended only
            // when other is non-null.
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("ConfidenceLevel", ConfidenceLevel, other.ConfidenceLevel));
                diffProp.Add(DiffProperty.Create("ReferenceData", ReferenceData, other.ReferenceData, false));
                diffProp.Add(DiffProperty.Create("ResearchData", ResearchData, other.ResearchData, false));
            }

            return diffProp;
        }
    }
}
