/*
 * Device, language and platform strings are read once when the type loads; the environment is
 * settable and starts as development.
 */
using UnityEngine;

public enum ENV_TYPE
{
	DEVELOPMENT,
	PRODUCTION
}

public static class Globals
{
	public static readonly string DEVICE_ID = SystemInfo.deviceUniqueIdentifier;
	public static readonly string LANGUAGE = Application.systemLanguage.ToString();
	public static readonly string PLATFORM = Application.platform.ToString();
	public static ENV_TYPE ENV = ENV_TYPE.DEVELOPMENT;
}
