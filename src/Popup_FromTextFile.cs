/*
 * On Awake, shows the text of the Resources TextAsset named by releaseNotesTextFile as the popup
 * message, unless that name is empty.
 */
using UnityEngine;

public class Popup_FromTextFile : Popup
{
	[Header("Release Notes Specific")]
	[SerializeField]
	private string releaseNotesTextFile = "ReleaseNotes";

	private void Awake()
	{
		if (!string.IsNullOrEmpty(releaseNotesTextFile))
		{
			string text = Resources.Load<TextAsset>(releaseNotesTextFile).text;
			messageText.SetTextDirectly(text);
		}
	}
}
