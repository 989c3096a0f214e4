/*
 * On start, writes the device's unique identifier and system language into the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UniqueDeviceIdTest : MonoBehaviour
{
	private void Start()
	{
		GetComponent<Text>().text = "SystemInfo.deviceUniqueIdentifier: \n" + SystemInfo.deviceUniqueIdentifier + "\n Application.systemLanguage " + Application.systemLanguage;
	}
}
