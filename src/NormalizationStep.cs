using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Normalization step entity
    /// </summary>
    public class NormalizationStep : GeneralResultStep, IExtendedEntity<NormalizationStep>
    {
        /// <summary>
        /// A flag if the charts show Ratio or Response
        /// </summary>
        public bool? IsRatio { get; set; }

        /// <summary>
        /// Gets or sets the selected replicate of B0
        /// </summary>
        public virtual Replicate B0 { get; set; }

        /// <summary>
        /// A flag if the charts show using max value
        /// </summary>
        public bool? UseMaxValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalizationStep"/> class.
        /// </summary>
        public NormalizationStep()
        {
            // Set in the constructor so every new instance carries its step kind before any other
            // property is assigned.
            Type = StepType.Normalization;
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            // Base entries come first. The names added below are also the keys EntityDiff uses, so
            // a rename has to be made in both methods.
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("IsRatio", IsRatio));
            // B0 is the only entry here created with false. EntityDiff passes the same flag for
            // it, and the two calls must stay matched.
            properties.Add(Property.Create("B0", B0, false));
            properties.Add(Property.Create("UseMaxValue", UseMaxValue));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null other is allowed and falls through. Only a non-null object of another type is
            // rejected, so GetType() is never called on null.
            if (other != null && !(other is NormalizationStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(NormalizationStep).Name), "other");
            }

            return EntityDiff(other as NormalizationStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(NormalizationStep other)
        {
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            // With no counterpart, only the base entries are returned and none of this step's own
            // fields appear.
            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("IsRatio", IsRatio, other.IsRatio));
                diffProp.Add(DiffProperty.Create("UseMaxValue", UseMaxValue, other.UseMaxValue));
                diffProp.Add(DiffProperty.Create("B0", B0, other.B0, false));
            }

            return diffProp;
        }
    }
}
