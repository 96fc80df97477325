using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Standard curve step
    /// </summary>
    public class StandardCurveStep : CurveFitStep, IExtendedEntity<StandardCurveStep>
    {
        /// <summary>
        /// Flag to use saved curve, for controlling curve calculation
        /// </summary>
        public bool? UseSavedCurve { get; set; }

        /// <summary>
        /// Saved curve
        /// </summary>
        public virtual Curve SavedCurve
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCurveStep"/> class.
        /// </summary>
        public StandardCurveStep()
        {
            Type = StepType.StandardCurve;
            // Replaces whatever ResultFields the base constructor assigned, so this step starts
            // with exactly these two fields in this order.
            ResultFields = new List<ResultField>() { ResultField.ReplicateConcentration, ResultField.Concentration };
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("UseSavedCurve", UseSavedCurve));
            // SavedCurve is created with true, and EntityDiff uses the same flag for this key.
            // Keep the two matched.
            properties.Add(Property.Create("SavedCurve", SavedCurve, true));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null passes through. Only a non-null object of another type throws.
            if (other != null && !(other is StandardCurveStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(StandardCurveStep).Name), "other");
            }

            return EntityDiff(other as StandardCurveStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(StandardCurveStep other)
        {
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("UseSavedCurve", UseSavedCurve, other.UseSavedCurve));
                diffProp.Add(DiffProperty.Create("SavedCurve", SavedCurve, other.SavedCurve, true));
            }
            else
            {
                // Without a counterpart, SavedCurve is still recorded against null, while
                // UseSavedCurve is dropped.
                diffProp.Add(DiffProperty.Create("SavedCurve", SavedCurve, null, true));
            }

            return diffProp;
        }
    }
}
