/*
 * Lists the kinds of value a calculation result can be tagged with, from plate and well position
 * through statistics such as SD and CV to kinetic, concentration and curve-fit values.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum CalculationDataType
    {
        /// <summary>
        /// Plate is zero and each later member counts up by one, so inserting a member shifts the
        /// number of every member after it.
        /// </summary>
        Plate = 0,
        Well,
        Group,
        Type,
        Sample,
        Wavelength,
        WavelengthEm,
        Average,
        Category,
        SD,
        CV,
        BlankSubtracted,
        MeasurementTime,
        MeasurementValue,
        UserDefined,
        CustomCol, //Already used in excel ExportProvider, so keep it.
        Coordinate,
        QCRule,
        QCResult,
        Transmittance,
        TopLeftWell,
        BlankedAbs,
        CorrectedAbs,
        CalculatedConcentration,
        KineticReading,
        KineticRate,
        KineticTime,
        FittedConcentrationStandardCurve,
        DilutionFactor
    }
}
