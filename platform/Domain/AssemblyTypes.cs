namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Linq;
  using System.Reflection;

  public static class AssemblyTypes
  {
    /// <summary>
    /// The platform's entity types, known to the serializers.
    /// </summary>
    public static Type[] GetTypeArrayForXMLSerialization()
    {
      return Assembly.GetExecutingAssembly().GetTypes().Where(t => typeof(Entity).IsAssignableFrom(t)).ToArray();
    }
  }
}
