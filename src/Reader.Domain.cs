using System;
using System.Runtime.Serialization;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain {
	#region Classes

	/// <summary>
	/// Marked obsolete, so each use raises a compiler warning pointing callers to the
	/// Domain.Temperature properties.
	/// </summary>
	[Obsolete("Please use the properties from Domain.Temperature.")]
	public class HeatingElementParameter {
		[DataMember]
		public float Temperature { get; set; }

		[DataMember]
		public float Offset { get; set; }

		[DataMember]
		public float Slope { get; set; }
		/// <summary>
		/// This attribute applies to SlopeStart even though a blank line follows it.
		/// </summary>
		[DataMember]

		public float SlopeStart { get; set; }

		[DataMember]
		public DateTime LastChange { get; set; }
	}

	public class RecalculateResponse {
		[DataMember]
		public Guid Requester { get; set; }

		/// <summary>
		/// Typed as the IResultTree interface, so whoever fills in the response picks the concrete
		/// tree type.
		/// </summary>
		[DataMember]
		public IResultTree ResultTree { get; set; }
	}

	#endregion Classes
}
