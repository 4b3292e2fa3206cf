/*
 * Shows the application version as "Version " plus Application.version, set once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class AboutPanel : OverBasePanel
{
	public Text VersionText;

	private void Awake()
	{
		VersionText.text = "Version " + Application.version;
	}
}
