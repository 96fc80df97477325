using System;
using System.Linq;
using System.Reflection;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Utility class for retrieving assembly-specific types, particularly for XML serialization.
    /// </summary>
    public static class AssemblyTypes
    {
        /// <summary>
        /// Gets an array of types for XML serialization specific to this assembly.
        /// </summary>
        /// <returns>Array of types for serialization.</returns>
        public static Type[] GetTypeArrayForXMLSerialization()
        {            
            // MIP.Reader              
            Type[] theseTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t => typeof(Entity).IsAssignableFrom(t)).ToArray();
            // MIP.Platform 
            Type[] mipPlatformTypes = Brimerel.MIP.Platform.Domain.AssemblyTypes.GetTypeArrayForXMLSerialization();

            // This assembly's Entity-derived types come first, then the platform's. Concat keeps
            // duplicates, and abstract subclasses are included because the filter checks only
            // assignability to Entity.
            return theseTypes.Concat(mipPlatformTypes).ToArray();            
        }
    }
}
