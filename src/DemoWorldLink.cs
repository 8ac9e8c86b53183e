/*
 * Loads every text asset under the Resources folder "DemoWorld" each time this asset is enabled.
 * SaveToDemo writes each one into the current account's Demo folder as asset name plus
 * SaveExtension, overwriting files of the same name.
 */
using System.IO;
using UnityEngine;

[CreateAssetMenu(fileName = "DemoWorldLink", menuName = "Hatchtopia/DemoWorldLink", order = 1)]
public class DemoWorldLink : ScriptableObject
{
	public TextAsset[] files;

	private void OnEnable() {
		files = Resources.LoadAll<TextAsset>("DemoWorld");
	}

	public void SaveToDemo() {
		Directory.CreateDirectory(SaveDataHandler.SaveDataDirectory + "/Demo");
		foreach (TextAsset t in files) {
			File.WriteAllText(SaveDataHandler.SaveDataDirectory + "/Demo/" + t.name + SaveDataHandler.SaveExtension, t.text);
		}
	}
}
