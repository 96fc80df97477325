using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Quality Control step.
    /// </summary>
    public class QualityControlStep : FormulaStep, IExtendedEntity<QualityControlStep>
    {
        /// <summary>
        /// Emission wavelength
        /// </summary>
        public int? EmissionWavelength { get; set; }

        /// <summary>
        /// Excitation wavelength
        /// </summary>
        public int? ExcitationWavelength { get; set; }

        /// <summary>
        /// Gets or sets the QC Curve Fits.
        /// </summary>
        /// <value>
        /// The QC Curve fits.
        /// </value>
        public virtual List<QCItem> QCItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QualityControlStep"/> class.
        /// </summary>
        public QualityControlStep()
        {
            Type = StepType.QualityControl;
            // Starts as an empty list rather than null. A new instance therefore hands a non-null
            // list to Extract and EntityDiff unless a caller replaces it with null.
            QCItems = new List<QCItem>();
        }

        /// <summary>
        /// The extract implementation
        /// </summary>
        /// <returns>List of properties</returns>
        public override IList<IProperty> Extract()
        {
            IList<IProperty> properties = base.Extract();
            properties.Add(Property.Create("EmissionWavelength", EmissionWavelength));
            properties.Add(Property.Create("ExcitationWavelength", ExcitationWavelength));
            // QCItems is created with true, unlike replicate references in other steps, which pass
            // false. EntityDiff uses the same flag for this key.
            properties.Add(Property.Create("QCItems", QCItems, true));
            return properties;
        }

        /// <summary>
        /// The diff implementation
        /// </summary>
        /// <param name="other">The parameter to diff against</param>
        /// <returns>The diff properties</returns>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null passes through. Only a non-null object of another type is rejected.
            if (other != null && !(other is QualityControlStep))
            {
                throw new ArgumentException(
                    string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(QualityControlStep).Name),
                    "other");
            }

            return EntityDiff(other as QualityControlStep);
        }

        /// <summary>
        /// Diff of the step
        /// </summary>
        /// <param name="other">Other step</param>
        /// <returns>List of properties</returns>
        public IList<IDiffProperty> EntityDiff(QualityControlStep other)
        {
            IList<IDiffProperty> diffProp = base.EntityDiff(other);

            // The wavelengths are compared only when there is a counterpart.
            if (other != null)
            {
                diffProp.Add(DiffProperty.Create("EmissionWavelength", EmissionWavelength, other.EmissionWavelength));
                diffProp.Add(DiffProperty.Create("ExcitationWavelength", ExcitationWavelength, other.ExcitationWavelength));
                diffProp.Add(DiffProperty.Create("QCItems", QCItems, other.QCItems, true));
            }
            else
            {
                // QCItems is still recorded when there is no counterpart, compared against null.
                // Its items therefore appear even when the scalar fields are dropped.
                diffProp.Add(DiffProperty.Create("QCItems", QCItems, null, true));
            }

            return diffProp;
        }
    }
}
