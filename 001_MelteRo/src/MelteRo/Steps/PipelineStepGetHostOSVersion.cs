using System;

namespace MelteRo.Steps
{
	/// <summary>
	/// Class to get OS version of host machine.
	/// </summary>
	class PipelineStepGetHostOSVersion : PipelineStep
	{
		/// <summary>
		/// Populates pipeline with OS version
		/// </summary>
		/// <param name="stepResult">result of execution.</param>
		protected override bool Execute(out object stepResult)
		{
			// Returns the OperatingSystem string (platform, version and service pack), not a
			// structured version.
			stepResult = Environment.OSVersion.ToString();
			return true;
		}
	}
}
