using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
  /// <summary>
  /// Allowed parents for different step types.
  /// </summary>
  public struct AllowedParents
  {
    /// <summary>
    /// Allowed parents list for Automatic save atom.
    /// </summary>
    public static readonly List<StepType> AutomaticSave = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.DilutionCorrection,
      StepType.Count,
      StepType.KineticReduction,
      StepType.Generic,
      StepType.Normalization,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Blank Subtraction atom.
    /// </summary>
    public static readonly List<StepType> BlankSubtraction = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.KineticReduction,
      StepType.Generic,
      StepType.Normalization,
      StepType.SpectralReduction,
      StepType.MultipointReduction,
      StepType.ConcentrationValue
    };
    /// <summary>
    /// Allowed parents list for Dilution Correction atom.
    /// </summary>
    public static readonly List<StepType> DilutionCorrection = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.KineticReduction,
      StepType.Generic,
      StepType.Normalization,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction,
      StepType.StandardCurve,
      StepType.ConcentrationValue
    };
    /// <summary>
    /// Allowed parents list for Standard Curve atom.
    /// </summary>
    public static readonly List<StepType> StandardCurve = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Classification atom.
    /// </summary>
    public static readonly List<StepType> Classification = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Dose Response atom.
    /// </summary>
    public static readonly List<StepType> DoseResponse = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Normalization atom.
    /// </summary>
    public static readonly List<StepType> Normalization = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Quality Control atom.
    /// </summary>
    public static readonly List<StepType> QualityControl = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction
    };

    /// <summary>
    /// Allowed parents list for Custom Formula atom.
    /// </summary>
    public static readonly List<StepType> CustomFormula = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.MeanSDCVResult,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.MultipointReduction,
      StepType.ConcentrationValue
    };
    /// <summary>
    /// Allowed parents list for Mean, SD and CV atom.
    /// </summary>
    public static readonly List<StepType> AverageSDCV = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.ConcentrationValue,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Pathlength column correction atom.
    /// </summary>
    public static readonly List<StepType> PathlengthCorrection = new List<StepType>
    {
      StepType.Plate,
      StepType.Generic,
      StepType.Absorbance,
      StepType.Scan,
      StepType.Confocal,
      StepType.DilutionCorrection,
      StepType.BlankSubtraction
    };
    /// <summary>
    /// Allowed parents list for Graph atom.
    /// </summary>
    public static readonly List<StepType> Graph = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Confocal,
      StepType.Intensity,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.DilutionCorrection,
      StepType.MeanSDCVResult,
      StepType.Generic,
      StepType.KineticReduction,
      StepType.Normalization,
      StepType.StandardCurve,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.ConcentrationValue,
      StepType.MultipointReduction
    };
    /// <summary>
    /// Allowed parents list for Multi-Point Reduction atom.
    /// </summary>
    public static readonly List<StepType> MultipointReduction = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.Well,
      StepType.Photon,
      StepType.ScopeScan,
      StepType.LuminescentImage,
      StepType.ScopeImage,
      StepType.Fluorescence,
      StepType.BlankSubtraction,
      StepType.RatioValue
    };
    /// <summary>
    /// Allowed parents list for Kinetic Reduction atom.
    /// </summary>
    public static readonly List<StepType> KineticReduction = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.Generic,
      StepType.ScopeData,
      StepType.Scan,
      StepType.Top,
      StepType.Well,
      StepType.Photon,
      StepType.LuminescentImage,
      StepType.Fluorescence,
      StepType.SpectralScan,
      StepType.RatioValue,
      StepType.BlankSubtraction,
      StepType.Count,
      StepType.MeanSDCVResult,
      StepType.KineticReduction,
      StepType.PathlengthCorrection,
      StepType.DilutionCorrection,
      StepType.ConcentrationValue
    };
    /// <summary>
    /// Allowed parents list for Spectral Reduction atom.
    /// </summary>
    public static readonly List<StepType> SpectralReduction = new List<StepType>
    {
      StepType.Plate,
      StepType.Absorbance,
      StepType.Confocal,
      StepType.Intensity,
      StepType.ScopeScan,
      StepType.ScopeImage,
      StepType.BlankSubtraction,
      StepType.RatioValue,
      StepType.MeanSDCVResult,
      StepType.PathlengthCorrection,
      StepType.SpectralReduction,
      StepType.DilutionCorrection
    };
  }
}
