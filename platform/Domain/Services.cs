namespace Brimerel.MIP.Platform.Domain
{
  // The platform's service contracts and the types their signatures name. The module's service interfaces
  // (src/Brimerel.MIP.Reader.Domain/Api) extend them; the application implements them, so they are declarations only.

  public interface IExportProvider
  {
  }

  public interface IReportingService
  {
  }

  public interface ISessionFacade
  {
  }

  public interface ISettingsFacade
  {
  }

  public interface ISessionService
  {
  }

  public interface IDomainTypeCatalog
  {
  }

  /// <summary>
  /// The calculated results of a session.
  /// </summary>
  public interface IResultTree
  {
  }

  public interface IResultTreeNode
  {
  }

  /// <summary>
  /// An event's payload.
  /// </summary>
  public class GenericEvent<T>
  {
  }

  public class KFactor
  {
  }

  public class ReportExportUiData
  {
  }

  public enum ReportExportType
  {
  }

  public enum MeasurementSuperTechnologyType
  {
  }
}
