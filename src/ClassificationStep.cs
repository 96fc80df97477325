using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines the classification step.
    /// </summary>
    /// <seealso cref="FormulaStep" />
    public class ClassificationStep : FormulaStep, IExtendedEntity<ClassificationStep>
    {
        /// <summary>
        /// Gets or sets the cut off limits.
        /// </summary>
        /// <value>
        /// The cut off limits.
        /// </value>
        public virtual List<CutoffLimit> CutOffLimits { get; set; }

        /// <summary>
        /// Gets or sets the emission wavelength.
        /// </summary>
        /// <value>
        /// The emission wavelength.
        /// </value>
        public int? EmissionWavelength { get; set; }

        /// <summary>
        /// Gets or sets the excitation wavelength.
        /// </summary>
        /// <value>
        /// The excitation wavelength.
        /// </value>
        public int? ExcitationWavelength { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassificationStep"/> class.
        /// </summary>
        public ClassificationStep()
        {
            this.Type = StepType.Classification;
            // Starts empty, so Extract and EntityDiff never see a null list unless a caller
            // assigns one.
            this.CutOffLimits = new List<CutoffLimit>();
        }

        /// <summary>
        /// Extract the property set of the entity into a list of IProperty
        /// </summary>
        /// <returns>List of properties.</returns>
        public override IList<IProperty> Extract()
        {
            var properties = base.Extract();
            properties.Add(Property.Create("EmissionWavelength", this.EmissionWavelength));
            properties.Add(Property.Create("ExcitationWavelength", this.ExcitationWavelength));
            // The third argument, true, matches the one EntityDiff uses for CutOffLimits.
            properties.Add(Property.Create("CutOffLimits", this.CutOffLimits, true));
            return properties;
        }

        /// <summary>
        /// Given another IExtendedEntity, return the list IDiffProperty between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null other is accepted; only an object of another type throws.
            if (other != null && !(other is ClassificationStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(ClassificationStep).Name), "other");
            return this.EntityDiff(other as ClassificationStep);
        }

        /// <summary>
        /// give another entity, return the list of diff properties between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> EntityDiff(ClassificationStep other)
        {
            var result = base.EntityDiff(other);
            // With other null only CutOffLimits is reported, against null, so existing limits
            // still show as a change; the wavelengths do not.
            if (other != null)
            {
                result.Add(DiffProperty.Create("EmissionWavelength", this.EmissionWavelength, other.EmissionWavelength));
                result.Add(DiffProperty.Create("ExcitationWavelength", this.ExcitationWavelength, other.ExcitationWavelength));
                result.Add(DiffProperty.Create("CutOffLimits", this.CutOffLimits, other.CutOffLimits, true));
            }
            else
                result.Add(DiffProperty.Create("CutOffLimits", this.CutOffLimits, null, true));
            return result;
        }
    }
}
