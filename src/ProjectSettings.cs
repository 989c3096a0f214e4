public static class ProjectSettings
{
	public const string UNITY_AD_GAMEID = "0";

	/// <summary>
	/// The BI endpoint: the stand-in game server on this machine, unless the host or a test points
	/// elsewhere.
	/// </summary>
	public static string BI_URL = "http://127.0.0.1:8080/bi";
}
