using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
  /// <summary>  
  /// shared model to keep type information and save as xml string   
  /// </summary>   
  public class SessionXmlData
  {
    /// <summary>
    /// A new instance starts with all four members non-null, though the setters still accept null.
    /// </summary>
    public SessionXmlData()
    {
      // Only the outer dictionaries are created here. The inner per-Guid dictionaries are not.
      StepGridSettings = new Dictionary<Guid, Dictionary<Guid, SessionXmlModel>>();
      StepInitialGridSettings = new Dictionary<Guid, Dictionary<Guid, SessionXmlModel>>();
      AutoExportSettings = new SessionXmlModel();
      SummaryLayout = new SummaryLayout();
    }
    /// <summary>   
    /// all step's grid model  
    /// </summary>    
    public Dictionary<Guid, Dictionary<Guid, SessionXmlModel>> StepGridSettings { get; set; }

    /// <summary>   
    /// all step's initial grid model  
    /// </summary>   
    public Dictionary<Guid, Dictionary<Guid, SessionXmlModel>> StepInitialGridSettings { get; set; }

    /// <summary>   
    /// auto export settings model  
    /// </summary>
    public SessionXmlModel AutoExportSettings { get; set; }

    /// <summary>
    /// Summary layout
    /// </summary>
    public SummaryLayout SummaryLayout { get; set; }
  }
}
