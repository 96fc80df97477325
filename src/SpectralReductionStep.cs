using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Spectral reduction step entity
    /// </summary>
    public class SpectralReductionStep : ReductionStep, IExtendedEntity<SpectralReductionStep>
    {
        /// <summary>
        /// Gets or sets the start wavelength.
        /// </summary>
        /// <value>The start wavelength.</value>
        public int? StartWavelength { get; set; }

        /// <summary>
        /// Gets or sets the end wavelength.
        /// </summary>
        /// <value>The end wavelength.</value>
        public int? EndWavelength { get; set; }

        /// <summary>
        /// Gets or sets the threshold.
        /// </summary>
        /// <value>The threshold.</value>
        public double? Threshold { get; set; }

        /// <summary>
        /// Gets or sets the window.
        /// </summary>
        /// <value>The window.</value>
        public int? Window { get; set; }

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>The reference.</value>
        public virtual Replicate Reference { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectralReductionStep"/> class.
        /// </summary>
        public SpectralReductionStep()
        {
            // ReductionStep assigns no Type itself, so this is where the kind becomes
            // SpectralReduction.
            Type = StepType.SpectralReduction;
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            // The chain runs through ReductionStep.Extract, so the base entries and
            // CalculationType precede the spectral fields.
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("StartWavelength", StartWavelength));
            properties.Add(Property.Create("EndWavelength", EndWavelength));
            properties.Add(Property.Create("Threshold", Threshold));
            properties.Add(Property.Create("Window", Window));
            // The key is "ReferenceSample", not the property name Reference. EntityDiff uses the
            // same key, so rename both or neither.
            properties.Add(Property.Create("ReferenceSample", Reference, false));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // The argument must be a SpectralReductionStep. A plain ReductionStep throws here even
            // though it is the base type.
            if (other != null && !(other is SpectralReductionStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(SpectralReductionStep).Name), "other");
            }

            return EntityDiff(other as SpectralReductionStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(SpectralReductionStep other)
        {
            // This resolves to ReductionStep.EntityDiff, which appends CalculationType after its
            // own base entries.
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("StartWavelength", StartWavelength, other.StartWavelength));
                diffProp.Add(DiffProperty.Create("EndWavelength", EndWavelength, other.EndWavelength));
                diffProp.Add(DiffProperty.Create("Threshold", Threshold, other.Threshold));
                diffProp.Add(DiffProperty.Create("Window", Window, other.Window));
                diffProp.Add(DiffProperty.Create("ReferenceSample", Reference, other.Reference, false));
            }

            return diffProp;
        }
    }
}
