/*
 * Declares the abstract contract for editing a session's plate layout: plates, the plate template,
 * sample groups, samples, specific blanks and replicates. It also declares the snapshot type
 * exchanged through GetState and SetState, and an exception carrying only a message. Most mutating
 * members are paired with a Can… query that takes the same arguments, so a caller can check an
 * edit before making it. The Delete… members and one DeletePlate overload report the affected
 * wells as WellCoordinateEx values.
 */
namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Edits the plate layout of a session: plates, sample groups, samples and their replicates in the wells.
  /// </summary>
  public abstract class LayoutManagerBase
  {
    /// <summary>
    /// An executed (or executing) session's layout may not change its plates or template.
    /// </summary>
    public bool IsExecutedMode { get; protected set; }

    public abstract IEnumerable<SampleGroup> SampleGroups { get; }

    public abstract IEnumerable<Plate> Plates { get; }

    public abstract int WellCountX { get; }

    public abstract int WellCountY { get; }

    public abstract IEnumerable<Sample> Samples { get; }

    public abstract IEnumerable<Sample> AssayBlanks { get; }

    public abstract IEnumerable<SampleGroup> SampleGroupsInUse { get; }

    public abstract IEnumerable<string> SampleNames { get; }

    public abstract PlateTemplate CurrentTemplate { get; }

    /// <summary>
    /// The returned snapshot can later be passed to SetState, which reports through its bool
    /// whether it was applied.
    /// </summary>
    public abstract LayoutManagerState GetState();

    public abstract bool SetState(LayoutManagerState state);

    public abstract Plate GetPlateByWellId(Guid wellId);

    public abstract Guid GetPlateIdByWellId(Guid wellId);

    public abstract bool EditLayout(Session session);

    public abstract void SetSession(Session session);

    public abstract Session GetSession();

    /// <summary>
    /// isExecutedMode defaults to true, so a caller that omits it gets the executed setting rather
    /// than the editable one.
    /// </summary>
    public abstract bool EditLayout(PlateLayout plateLayout, bool isExecutedMode = true);

    public abstract bool CanSetTemplate();

    /// <summary>
    /// Answers before SetTemplate is called, so a caller can decide whether to go ahead with a
    /// change that would clear samples.
    /// </summary>
    public abstract bool SetTemplateRequiresClearingSamples(PlateTemplate newTemplate);

    public abstract bool SetTemplate(PlateTemplate template);

    public abstract Guid AddSampleGroup(string name);

    public abstract bool AddSampleGroup(SampleGroup sampleGroup);

    public abstract SampleGroup GetSampleGroup(Guid sampleGroupId);

    public abstract SampleGroup GetSampleGroup(string name);

    public abstract bool CanRemoveSampleGroup(Guid sampleGroupId);

    public abstract bool CanRemoveSampleGroup(SampleGroup sampleGroup);

    public abstract bool RemoveSampleGroup(Guid sampleGroupId);

    public abstract bool RemoveSampleGroup(SampleGroup sampleGroup);

    /// <summary>
    /// When omitted, the arguments arrive as null, Guid.Empty and -1. CanAddPlate has the same
    /// parameter list as AddPlate, so the same arguments can be checked and then used.
    /// </summary>
    public abstract bool CanAddPlate(string name = null, Guid plateId = default(Guid), int plateNumber = -1);

    public abstract Guid AddPlate(string name = null, Guid plateId = default(Guid), int plateNumber = -1);

    public abstract bool CanSetPlateName(Guid plateId, string name);

    public abstract bool SetPlateName(Guid plateId, string name);

    /// <summary>
    /// Returns both answers in one call. C# requires the out value to be assigned before any normal
    /// return, so it holds a value even when the result is false.
    /// </summary>
    public abstract bool CanDeletePlate(Guid plateId, out bool needsUserConfirmation);

    public abstract bool CanDeletePlate(Guid plateId);

    public abstract bool DeletePlateNeedsUserConfirmation(Guid plateId);

    public abstract bool DeletePlate(Guid id);

    /// <summary>
    /// Same as the overload above, but it also hands back the wells the deletion touched through
    /// the out parameter.
    /// </summary>
    public abstract bool DeletePlate(Guid id, out IEnumerable<WellCoordinateEx> affectedWells);

    public abstract List<Guid> GetPlateIds();

    public abstract Plate GetPlate(Guid id);

    public abstract Plate GetPlate(int plateNumber);

    /// <summary>
    /// The range overloads take a start and an end well plus an optional blank point. The
    /// single-coordinate overloads cover one well, and the sampleId and blankId overloads let a
    /// caller supply the identifiers.
    /// </summary>
    public abstract bool CanAddSample(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint, WellCoordinate blankPoint = null);

    public abstract bool CanAddSample(Guid plateId, WellCoordinate coordinate);

    public abstract bool CanAddSample(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint, Guid sampleId, WellCoordinate blankPoint = null, Guid blankId = default(Guid));

    public abstract bool CanAddSample(Guid plateId, WellCoordinate coordinate, Guid sampleId);

    /// <summary>
    /// useSpecificBlank defaults to false and blankPoint to null, so a specific blank is requested
    /// only when both are given.
    /// </summary>
    public abstract Sample AddSample(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint, List<SampleGroup> sampleGroups, SampleType sampleType, string sampleName, decimal concentration, decimal dilution, string unit, bool useSpecificBlank = false, WellCoordinate blankPoint = null);

    public abstract Sample AddSample(WellCoordinateEx coordinate, List<SampleGroup> sampleGroups, SampleType sampleType, string sampleName, decimal concentration, decimal dilution, string unit, bool useSpecificBlank = false, WellCoordinate blankPoint = null);

    public abstract Sample AddSample(Guid plateId, WellCoordinate coordinate, List<SampleGroup> sampleGroups, SampleType sampleType, string sampleName, decimal concentration, decimal dilution, string unit, Guid sampleId);

    public abstract Sample AddSample(Guid plateId, WellCoordinate coordinate, List<SampleGroup> sampleGroups, SampleType sampleType, string sampleName, decimal concentration, decimal dilution, string unit);

    /// <summary>
    /// The most general AddSample: it takes a range, a caller-supplied sampleId and an optional
    /// specific blank with its own identifier, which defaults to Guid.Empty when omitted.
    /// </summary>
    public abstract Sample AddSample(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint, List<SampleGroup> sampleGroups, SampleType sampleType, string sampleName, decimal concentration, decimal dilution, string unit, Guid sampleId, bool useSpecificBlank = false, WellCoordinate blankPoint = null, Guid blankId = default(Guid));

    public abstract bool CanAddSpecificBlank(Guid sampleId, Guid plateId, WellCoordinate blankPoint, Guid blankId = default(Guid));

    public abstract Sample AddSpecificBlank(Guid sampleId, Guid plateId, WellCoordinate blankPoint, Guid blankId = default(Guid));

    public abstract Sample GetSample(WellCoordinateEx coordinate);

    public abstract Sample GetSample(Guid plateId, WellCoordinate wellCoordinate);

    public abstract Sample GetSample(Guid sampleId);

    public abstract Sample GetSampleBySpecificBlankId(Guid blankId);

    public abstract Guid GetSampleIdBySpecificBlankId(Guid blankId);

    public abstract bool IsSampleNameValid(string name);

    /// <summary>
    /// The flag defaults to false, so callers must opt in to having specific blanks removed when
    /// samples are replaced with blanks.
    /// </summary>
    public abstract void UpdateSamples(IEnumerable<Sample> changedSamples, bool removeSpecificBlanksWhenReplacingWithBlanks = false);

    public abstract void UpdateCacheAfterPaste(Sample sample, Guid targetWellId);

    /// <summary>
    /// Each delete overload returns WellCoordinateEx values for the affected wells rather than a
    /// bool, so callers learn which wells to refresh.
    /// </summary>
    public abstract IEnumerable<WellCoordinateEx> DeleteAllSamples();

    public abstract IEnumerable<WellCoordinateEx> DeleteSamples(Guid plateId);

    public abstract IEnumerable<WellCoordinateEx> DeleteSamples(IEnumerable<Sample> samples);

    public abstract IEnumerable<WellCoordinateEx> DeleteSample(Guid sampleId);

    public abstract IEnumerable<WellCoordinateEx> DeleteSample(Sample sample);

    public abstract Well GetSampleTopLeft(Sample sample);

    public abstract bool CanAddReplicates(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint);

    /// <summary>
    /// Takes separate source and destination plate identifiers, so the signature allows moving a
    /// replicate from one plate to another.
    /// </summary>
    public abstract bool MoveReplicate(Guid sourcePlateId, WellCoordinate sourceWellCoordinate, Guid destinationPlateId, WellCoordinate destinationWellCoordinate);

    public abstract bool AddReplicate(Guid sampleId, Guid plateId, WellCoordinate wellCoordinate);

    public abstract bool AddReplicates(Guid sampleId, Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint);

    public abstract bool AddReplicates(Sample sample, Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint);

    public abstract IEnumerable<WellCoordinateEx> DeleteReplicate(WellCoordinateEx coordinate);

    public abstract IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId, WellCoordinate startPoint, WellCoordinate endPoint);

    public abstract IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId, IEnumerable<WellCoordinate> wellCoordinates);

    /// <summary>
    /// Unlike the overloads that take a plateId, this one takes WellCoordinateEx values, which
    /// carry no separate plate argument.
    /// </summary>
    public abstract IEnumerable<WellCoordinateEx> DeleteReplicates(IEnumerable<WellCoordinateEx> wellCoordinates);

    public abstract IEnumerable<WellCoordinateEx> DeleteReplicates(Guid plateId);

    public abstract Well GetWell(Guid plateId, WellCoordinate coordinate);

    public abstract Guid GetWellId(Guid plateId, WellCoordinate coordinate);

    public abstract Well GetWellByWellId(Guid wellId);

    public abstract Well[,] GetWells(Guid plateId);

    /// <summary>
    /// Takes the candidate templates from the caller and returns the subset that is selectable.
    /// </summary>
    public abstract IEnumerable<PlateTemplate> GetSelectablePlateTemplates(IEnumerable<PlateTemplate> plateTemplates);

    /// <summary>
    /// Takes a fallback template along with the selectable set produced by
    /// GetSelectablePlateTemplates.
    /// </summary>
    public abstract PlateTemplate GetSelectableCurrentTemplate(PlateTemplate defaultTemplate, IEnumerable<PlateTemplate> selectablePlateTemplates);
  }

  /// <summary>
  /// A copy of a session's layout to return to (undo).
  /// </summary>
  public class LayoutManagerState
  {
    public Guid SessionId { get; set; }

    public PlateLayout PlateLayout { get; set; }

    public DateTime Time { get; set; }
  }

  /// <summary>
  /// Carries only a message, which is passed straight to Exception.
  /// </summary>
  public class LayoutManagerException : Exception
  {
    public LayoutManagerException(string message)
      : base(message)
    {
    }
  }
}
