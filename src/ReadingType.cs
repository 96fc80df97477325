namespace Brimerel.MIP.Reader.Domain
{
    public enum ReadingType
    {
        /// <summary>
        /// There are no explicit values, so AbovePlate is 0 and therefore the default.
        /// </summary>
        AbovePlate,     //Put a lens above the plate
        BelowPlate      //Put a lens below the plate
    }
}
