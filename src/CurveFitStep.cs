/*
 * Holds the settings of a curve fit result step: fit type, axis transformations, wavelength
 * selection, optional fixed upper and lower limits, origin and extrapolation flags, and a list of
 * graph settings. Extract and EntityDiff each start from the base ResultStep output and append
 * these values in the same order, so the two lists line up name for name. When compared against
 * null, only the graph settings list is still diffed.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// CurveFit Step.
    /// </summary>
    public class CurveFitStep : ResultStep, IExtendedEntity<CurveFitStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CurveFitStep"/> class.
        /// </summary>
        public CurveFitStep()
            : base()
        {
            // Starts as an empty list rather than null, so a new step carries an empty collection
            // into Extract and EntityDiff.
            this.GraphSettings = new List<CurveFitGraphSetting>();
        }

        /// <summary>
        /// Gets or sets the type of fit .
        /// </summary>
        public CurveFitTypes? FitType { get; set; }

        /// <summary>
        /// Gets or sets the x axis transformation.
        /// </summary>
        public ScaleType? XAxisTransformation { get; set; }

        /// <summary>
        /// Gets or sets the y axis transformation.
        /// </summary>
        public ScaleType? YAxisTransformation { get; set; }

        /// <summary>
        /// Gets or sets the graph settings.
        /// </summary>
        /// <value>
        /// The graph settings.
        /// </value>
        public virtual List<CurveFitGraphSetting> GraphSettings { get; set; }
        public int? EmissionWavelength { get; set; }

        public int? ExcitationWavelength { get; set; }

        /// <summary>
        /// Each limit is described by three independent nullable values: whether it is fixed,
        /// whether it is automatic, and its value. Nothing here checks that they agree, so for
        /// example a value may be set while HasFixedUpperLimit is false.
        /// </summary>
        public bool? HasFixedUpperLimit { get; set; }

        public bool? HasFixedLowerLimit { get; set; }

        public bool? IsFixedUpperLimitAuto { get; set; }

        public bool? IsFixedLowerLimitAuto { get; set; }

        public double? FixedUpperLimitValue { get; set; }

        public double? FixedLowerLimitValue { get; set; }

        public bool? ForceThroughOrigin { get; set; }

        public bool? Extrapolate { get; set; }

        public override IList<IProperty> Extract()
        {
            var properties = base.Extract();
            properties.Add(Property.Create("FitType", this.FitType));
            properties.Add(Property.Create("XAxisTransformation", this.XAxisTransformation));
            properties.Add(Property.Create("YAxisTransformation", this.YAxisTransformation));
            properties.Add(Property.Create("EmissionWavelength", this.EmissionWavelength));
            properties.Add(Property.Create("ExcitationWavelength", this.ExcitationWavelength));
            properties.Add(Property.Create("HasFixedUpperLimit", this.HasFixedUpperLimit));
            properties.Add(Property.Create("HasFixedLowerLimit", this.HasFixedLowerLimit));
            properties.Add(Property.Create("IsFixedUpperLimitAuto", this.IsFixedUpperLimitAuto));
            properties.Add(Property.Create("IsFixedLowerLimitAuto", this.IsFixedLowerLimitAuto));
            properties.Add(Property.Create("FixedUpperLimitValue", this.FixedUpperLimitValue));
            properties.Add(Property.Create("FixedLowerLimitValue", this.FixedLowerLimitValue));
            properties.Add(Property.Create("ForceThroughOrigin", this.ForceThroughOrigin));
            properties.Add(Property.Create("Extrapolate", this.Extrapolate));
            // Passed with true as the third argument, as the collections in these step classes
            // are, while single step or group references pass false.
            properties.Add(Property.Create("GraphSettings", this.GraphSettings, true));

            return properties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is not rejected and reaches EntityDiff as null; a subclass of CurveFitStep also
            // passes the is check.
            if (other != null && !(other is CurveFitStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(CurveFitStep).Name), "other");
            return this.EntityDiff(other as CurveFitStep);
        }

        public IList<IDiffProperty> EntityDiff(CurveFitStep other)
        {
            // The base ResultStep diff comes first, so this step's own entries follow it.
            var result = base.EntityDiff(other);
            // Scalar settings are compared only when there is another step to compare against.
            if (other != null)
            {
                result.Add(DiffProperty.Create("FitType", this.FitType, other.FitType));
                result.Add(DiffProperty.Create("XAxisTransformation", this.XAxisTransformation, other.XAxisTransformation));
                result.Add(DiffProperty.Create("YAxisTransformation", this.YAxisTransformation, other.YAxisTransformation));
                result.Add(DiffProperty.Create("EmissionWavelength", this.EmissionWavelength, other.EmissionWavelength));
                result.Add(DiffProperty.Create("ExcitationWavelength", this.ExcitationWavelength, other.ExcitationWavelength));
                result.Add(DiffProperty.Create("HasFixedUpperLimit", this.HasFixedUpperLimit, other.HasFixedUpperLimit));
                result.Add(DiffProperty.Create("HasFixedLowerLimit", this.HasFixedLowerLimit, other.HasFixedLowerLimit));
                result.Add(DiffProperty.Create("IsFixedUpperLimitAuto", this.IsFixedUpperLimitAuto, other.IsFixedUpperLimitAuto));
                result.Add(DiffProperty.Create("IsFixedLowerLimitAuto", this.IsFixedLowerLimitAuto, other.IsFixedLowerLimitAuto));
                result.Add(DiffProperty.Create("FixedUpperLimitValue", this.FixedUpperLimitValue, other.FixedUpperLimitValue));
                result.Add(DiffProperty.Create("FixedLowerLimitValue", this.FixedLowerLimitValue, other.FixedLowerLimitValue));
                result.Add(DiffProperty.Create("ForceThroughOrigin", this.ForceThroughOrigin, other.ForceThroughOrigin));
                result.Add(DiffProperty.Create("Extrapolate", this.Extrapolate, other.Extrapolate));
                result.Add(DiffProperty.Create("GraphSettings", this.GraphSettings, other.GraphSettings, true));
            }
            else
            {
                // Without another step, the graph settings list is still diffed against null, so
                // its entries show up in the result; this matches the CutOffLimits handling in
                // ClassificationStep.
                result.Add(DiffProperty.Create("GraphSettings", this.GraphSettings, null, true));
            }
            return result;
        }
    }
}
