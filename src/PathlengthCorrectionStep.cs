using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Pathlength correction step entity
    /// </summary>
    public class PathlengthCorrectionStep : GeneralResultStep, IExtendedEntity<PathlengthCorrectionStep>
    {
        /// <summary>
        /// Gets or sets the selected wavelength.
        /// </summary>
        /// <value>The selected wavelength.</value>
        public int? SelectedWavelength { get; set; }

        /// <summary>
        /// Gets or sets the path length.
        /// </summary>
        /// <value>The path length.</value>
        public double? PathLength { get; set; }

        /// <summary>
        /// Gets or sets the k factor.
        /// </summary>
        /// <value>The k factor.</value>
        public double? KFactor { get; set; }

        /// <summary>
        /// Gets or sets the flag that tells whether the concentrations for a sample should be computed.
        /// </summary>
        /// <value>The calculate concentrations.</value>
        public bool? CalculateConcentrations { get; set; }

        /// <summary>
        /// Gets or sets the flag that tells whether the default PathLengthCorrection formula should be used.
        /// </summary>
        /// <value>The use default formula.</value>
        public bool? UseDefaultFormula { get; set; }

        /// <summary>
        /// Gets or sets the formula factor.
        /// </summary>
        /// <value>The formula factor.</value>
        public double? FormulaFactor { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use abs in sub calculations].
        /// </summary>
        /// <value><c>true</c> if [use abs in sub calculations]; otherwise, <c>false</c>.</value>
        public bool? UseAbsInSubCalculations { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathlengthCorrectionStep"/> class.
        /// </summary>
        public PathlengthCorrectionStep()
        {
            // Fixes the step kind at construction so it holds before any other property is set.
            Type = StepType.PathLengthCorrection;
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            // KFactor is added before PathLength, which is neither declaration nor alphabetical
            // order. EntityDiff lists the fields in the same sequence, so keep the two in step if
            // anything reads entries by position.
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("SelectedWavelength", SelectedWavelength));
            properties.Add(Property.Create("KFactor", KFactor));
            properties.Add(Property.Create("PathLength", PathLength));
            properties.Add(Property.Create("CalculateConcentrations", CalculateConcentrations));
            properties.Add(Property.Create("UseDefaultFormula", UseDefaultFormula));
            properties.Add(Property.Create("FormulaFactor", FormulaFactor));
            // Unit is the only reference-typed value here and may be null. It is added without the
            // extra flag used for entity references.
            properties.Add(Property.Create("Unit", Unit));
            properties.Add(Property.Create("UseAbsInSubCalculations", UseAbsInSubCalculations));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null passes through. A non-null argument of a different type throws
            // ArgumentException naming both the received and the required type.
            if (other != null && !(other is PathlengthCorrectionStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(PathlengthCorrectionStep).Name), "other");
            }

            // The as cast yields null for a null argument, so EntityDiff then emits only the base
            // entries.
            return EntityDiff(other as PathlengthCorrectionStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(PathlengthCorrectionStep other)
        {
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            // All eight fields are added here without comparing their values. Whether an unchanged
            // or all-null pair matters is left to DiffProperty.
            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("SelectedWavelength", SelectedWavelength, other.SelectedWavelength));
                diffProp.Add(DiffProperty.Create("KFactor", KFactor, other.KFactor));
                diffProp.Add(DiffProperty.Create("PathLength", PathLength, other.PathLength));
                diffProp.Add(DiffProperty.Create("CalculateConcentrations", CalculateConcentrations, other.CalculateConcentrations));
                diffProp.Add(DiffProperty.Create("UseDefaultFormula", UseDefaultFormula, other.UseDefaultFormula));
                diffProp.Add(DiffProperty.Create("FormulaFactor", FormulaFactor, other.FormulaFactor));
                diffProp.Add(DiffProperty.Create("Unit", Unit, other.Unit));
                diffProp.Add(DiffProperty.Create("UseAbsInSubCalculations", UseAbsInSubCalculations, other.UseAbsInSubCalculations));
            }

            return diffProp;
        }
    }
}
