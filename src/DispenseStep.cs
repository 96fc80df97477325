/*
 * Models a dispense step run during measurement, with volume, speed, tip position, dispenser,
 * priming and reading settings. The constructor sets the defaults, and Extract appends the seven
 * settings to the base property list. Diff checks the argument type before EntityDiff appends
 * seven matching before and after pairs to the base comparison.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;

    using Platform.Domain;

    public class DispenseStep : ProtocolStep, IExtendedEntity<DispenseStep>
    {
        /// <summary>
        /// Defaults: a new step dispenses a volume of 50 at medium speed from the center position
        /// on measurement iteration 1; Dispenser and Reading stay 0 and PrimeTip stays false until
        /// set.
        /// </summary>
        public DispenseStep()
        {
            this.Type = StepType.DispenseInMeasure;
            this.SelectedSpeed = DispensingSpeedSelection.Medium;
            this.MeasurementIteration = 1;
            this.Position = DispenserTipPosition.Center;
            this.Volume = 50;
        }

        public int Volume { get; set; }

        public DispensingSpeedSelection SelectedSpeed { get; set; }

        public int MeasurementIteration { get; set; }

        public DispenserTipPosition Position { get; set; }

        public int Dispenser { get; set; }

        public bool PrimeTip { get; set; }

        public int Reading { get; set; }

        #region Extractor & Diff Methods

        public override IList<IProperty> Extract()
        {
            IList<IProperty> baseProperties = base.Extract();

            // Entries follow the declaration order of the properties and come after all base
            // entries.
            baseProperties.Add(Platform.Domain.Property.Create("Volume", this.Volume));
            baseProperties.Add(Platform.Domain.Property.Create("SelectedSpeed", this.SelectedSpeed));
            baseProperties.Add(Platform.Domain.Property.Create("MeasurementIteration", this.MeasurementIteration));
            baseProperties.Add(Platform.Domain.Property.Create("Position", this.Position));
            baseProperties.Add(Platform.Domain.Property.Create("Dispenser", this.Dispenser));
            baseProperties.Add(Platform.Domain.Property.Create("PrimeTip", this.PrimeTip));
            baseProperties.Add(Platform.Domain.Property.Create("Reading", this.Reading));

            return baseProperties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            var otherDispenseStep = other as DispenseStep;

            // A null argument is not an error: it reaches EntityDiff as null and yields only the
            // base class entries.
            if (other != null && otherDispenseStep == null)
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(DispenseStep).Name), "other");
            }

            return this.EntityDiff(otherDispenseStep);
        }

        public IList<IDiffProperty> EntityDiff(DispenseStep other)
        {
            // The base comparison is extended in place, and the seven pairs use the same names as
            // Extract, so property and diff entries line up by name.
            var diffProperties = base.EntityDiff(other);
            if (other != null)
            {
                diffProperties.Add(DiffProperty.Create("Volume", this.Volume, other.Volume));
                diffProperties.Add(DiffProperty.Create("SelectedSpeed", this.SelectedSpeed, other.SelectedSpeed));
                diffProperties.Add(DiffProperty.Create("MeasurementIteration", this.MeasurementIteration, other.MeasurementIteration));
                diffProperties.Add(DiffProperty.Create("Position", this.Position, other.Position));
                diffProperties.Add(DiffProperty.Create("Dispenser", this.Dispenser, other.Dispenser));
                diffProperties.Add(DiffProperty.Create("PrimeTip", this.PrimeTip, other.PrimeTip));
                diffProperties.Add(DiffProperty.Create("Reading", this.Reading, other.Reading));
            }

            return diffProperties;
        }
        #endregion
    }
}
