// Stand-in for UnityEngine.LogType (the kind of a log line given to a log callback).
namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3
	}
}
