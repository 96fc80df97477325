/*
 * Chooses whether a graph marks the average or the individual replicates.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum GraphMarkers
    {
        Average,
        Replicates
    }
}
