/*
 * Enumerations shared across the app. Unknown is -1 in Language and LocationType, and their real
 * values count up from 0.
 */
namespace SoftwareUpdateUtility
{
	public enum Language
	{
		Unknown = -1,
		Ja = 0,
		En = 1,
		Zh = 2,
		Ru = 3,
		Es = 4,
		Fr = 5,
		De = 6,
		It = 7,
		Nl = 8,
		Pt = 9,
		Tw = 10,
	}

	public enum LocationType
	{
		Unknown = -1,
		Japan = 0,
		US = 1,
		China = 2,
		Europe = 3,
		Australia = 4,
		Asia = 5,
		MiddleEastAndAfrica = 6,
		HongKong = 7,
		/// <summary>
		/// Alias with value 1, so LocationType.Default == LocationType.US, and ToString for that
		/// value may print either name.
		/// </summary>
		Default = US,
	}

	public enum LogLevel
	{
		/// <summary>
		/// Values rise with severity, from Debug 0 to Error 4.
		/// </summary>
		Debug = 0,
		Verbose = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
	}

	public enum ProcessType
	{
		GetInfo = 0,
		Download = 1,
	}

	public enum eResultCode
	{
		Unknown = -1,
		Success = 1,
		Err_InvalidTag = 100,
		Err_InvalidFolder = 101,
		Err_DownloadFailed = 102,
		Err_InvalidFileSize = 103,
		Err_Other = 110,
		AlreadyLatestInfo = 200,
	}

	public enum eVersionCompareResult
	{
		Older = 0,
		Same = 1,
		Newer = 2,
		CompareError = 98,
		Unknown = 99,
	}
}
