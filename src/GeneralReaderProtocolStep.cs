using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// General startable reader protocol step. A specific type GeneralReaderProtocolStep allows instantiation (and since it's not abstract - it can be loaded from the datastore).
    /// </summary>
    public class GeneralReaderProtocolStep : ProtocolStep, IExtendedEntity<GeneralReaderProtocolStep>
    {
        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        /// <exception cref="ArgumentException">A parameter can not be null.</exception>
        public override IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // Null is let through to EntityDiff. Any other type that is not a
            // GeneralReaderProtocolStep throws.
            if ((other != null) && !(other is GeneralReaderProtocolStep))
            {
                throw new ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(GeneralReaderProtocolStep).Name), "other");
            }

            return EntityDiff(other as GeneralReaderProtocolStep);
        }

        /// <summary>
        /// Executes a deep audit trail comparison with another entity (where the other entity is the same kind as the invoking object).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        /// List of property differences between this instance and other entity.
        /// </returns>
        public new IList<IDiffProperty> EntityDiff(GeneralReaderProtocolStep other)
        {
            // This calls ProtocolStep's Diff directly. A plain Diff call here would dispatch back
            // to an override that calls EntityDiff again and recurse without end. The step adds no
            // fields, so its differences are those of the base.
            return base.Diff(other);
        }
    }
}
