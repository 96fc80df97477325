/*
 * Describes a result step that saves automatically and carries a save mode and a file name. It
 * adds those two values to the inherited property extraction and diff, after the base step's own
 * entries.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Automatic Save Step.
    /// </summary>
    public class AutomaticSaveStep : GeneralResultStep, IExtendedEntity<AutomaticSaveStep>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutomaticSaveStep"/> class.
        /// </summary>
        public AutomaticSaveStep()
        {
            this.Type = StepType.AutomaticSave;
        }

        /// <summary>
        /// The new keyword hides an inherited SaveMode member, so code that holds this object
        /// through a base-class reference reads the base member, not this one.
        /// </summary>
        public new SaveMode? SaveMode { get; set; }

        public string FileName { get; set; }

        public override IList<IProperty> Extract()
        {
            var properties = base.Extract();
            properties.Add(Property.Create("SaveMode", this.SaveMode));
            properties.Add(Property.Create("FileName", this.FileName));
            return properties;
        }

        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null other is let through and reaches EntityDiff as null; a non-null object of
            // another type throws ArgumentException.
            if (other != null && !(other is AutomaticSaveStep))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(AutomaticSaveStep).Name), "other");
            return this.EntityDiff(other as AutomaticSaveStep);
        }

        public IList<IDiffProperty> EntityDiff(AutomaticSaveStep other)
        {
            var result = base.EntityDiff(other);
            if (other != null)
            {
                result.Add(DiffProperty.Create("SaveMode", this.SaveMode, other.SaveMode));
                result.Add(DiffProperty.Create("FileName", this.FileName, other.FileName));
            }
            return result;
        }
    }
}
