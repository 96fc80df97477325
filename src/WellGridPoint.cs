using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines a Well Grid Point.
    /// </summary>
    public class WellGridPoint : Entity, IExtendedEntity<WellGridPoint>
    {
        /// <summary>
        /// Get the Name of the extended entity.
        /// </summary>
        public string Name { get { return "WellGridPoint"; } }
        /// <summary>
        /// Extract the property set of the entity into a list of IProperty
        /// </summary>
        /// <returns>List of properties.</returns>
        public IList<IProperty> Extract()
        {
            // Only the three coordinates are extracted; Id and Name are not in this list, although
            // EntityDiff compares them.
            return new List<IProperty>()
            {
                Property.Create("X", X),
                Property.Create("Y", Y),
                Property.Create("Z", Z)
            };
        }

        /// <summary>
        /// Given another IExtendedEntity, return the list IDiffProperty between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
        {
            // A null argument is allowed and gives an empty list; any type other than
            // WellGridPoint throws ArgumentException.
            if ((other != null) && !(other is WellGridPoint))
                throw new System.ArgumentException(string.Format("Parameter type {0} is not supported, {1} required.", other.GetType().Name, typeof(WellGridPoint).Name), "other");

            return this.EntityDiff(other as WellGridPoint);
        }

        /// <summary>
        /// give another entity, return the list of diff properties between the current and the other one, only properties with different values will be in the returned list
        /// </summary>
        /// <param name="other">The other IExtendedEntity object to be compared with.</param>
        /// <returns> List of properties with different value.</returns>
        public IList<IDiffProperty> EntityDiff(WellGridPoint other)
        {
            // Entity provides no diff here, so the result starts as a new list with nothing
            // inherited.
            var result = new RejectNullList();
            // When other is null, no entries are added and the list comes back empty.
            if (other != null)
            {
                result.Add(DiffProperty.Create("Id", this.Id, other.Id));
                // Name is a fixed string, so it never differs between two grid points.
                result.Add(DiffProperty.Create("Name", this.Name, other.Name));
                // Coordinates are non-nullable ints, so an unset point reads as 0, 0, 0.
                result.Add(DiffProperty.Create("X", this.X, other.X));
                result.Add(DiffProperty.Create("Y", this.Y, other.Y));
                result.Add(DiffProperty.Create("Z", this.Z, other.Z));
            }
            return result;
        }

        /// <summary>
        /// X coordinate.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y coordinate.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Z coordinate.
        /// </summary>
        public int Z { get; set; }
    }
}
