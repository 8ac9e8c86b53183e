/*
 * Holds Inspector-edited tables that map sound events to audio names, looked up by enum value.
 * Theme lookups turn a single-bit ThemeTypes flag into an array position with a base-2 logarithm.
 * Category, generic and minigame lookups use the enum's integer directly as the position. Every
 * lookup goes through GetAudio, which returns an empty string for any position outside the array.
 * Init and Deinit have empty bodies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioData", menuName = "Hatchtopia/AudioDatabase", order = 1)]
public class AudioDatabase : ScriptableObject, IDatabase
{
	[Header("~~~ NOTE! ALL TIME RELATED VALUES ARE IN MINUTES! ~~~")]
	[SerializeField] public AudioData[] audioDataGeneric;

	/// <summary>
	/// The theme arrays are indexed by the bit position of a ThemeTypes value, not by the value
	/// itself, so element 3 answers the flag 8.
	/// </summary>
	[SerializeField] public AudioData[] audioDataThemesTapOn;
	[SerializeField] public AudioData[] audioDataThemesTapOff;
	[SerializeField] public AudioData[] audioDataThemesGrab;
	[SerializeField] public AudioData[] audioDataThemesPickup;
	[SerializeField] public AudioData[] audioDataThemesDrop;

	[SerializeField] public AudioData[] audioDataCategoriesTapOn;
	[SerializeField] public AudioData[] audioDataCategoriesTapOff;
	[SerializeField] public AudioData[] audioDataCategoriesGrab;
	[SerializeField] public AudioData[] audioDataCategoriesPickup;
	[SerializeField] public AudioData[] audioDataCategoriesDrop;

	[SerializeField] public AudioData[] audioDataMinigames;


	public void Init() {

	}

	public void Deinit() {

	}

	[System.Serializable]
	public class AudioData : ISerializationCallbackReceiver
	{
		[ColouredHeader("~~~ Item Type ~~~", 255, 100, 255)]
		public int index = -1;

		[ColouredHeader("~~~ AUDIO SOUND ~~~", 100, 255, 200)]
		public string audioName = string.Empty;


		public void OnBeforeSerialize() {
		}

		public void OnAfterDeserialize() {
		}
	}

	public string GetAudioGeneric(GenericSounds _soundID) { return GetAudio(audioDataGeneric, (int)_soundID, _soundID.ToString()); }

	private int GetBitmaskToIndex(int _bitmaskValue) {
		// The result is the truncated log2. Value 8 gives 3, value 1 gives 0, and a combined value
		// such as 6 gives 2.58, which truncates to 2, the highest set bit.
		return (int)Mathf.Log(_bitmaskValue, 2);
	}

	public string GetAudioTapOn(ThemeTypes _itemType) { int t = GetBitmaskToIndex((int)_itemType); return GetAudio(audioDataThemesTapOn, t, _itemType.ToString()); }
	public string GetAudioTapOff(ThemeTypes _itemType) { int t = GetBitmaskToIndex((int)_itemType); return GetAudio(audioDataThemesTapOff, t, _itemType.ToString()); }
	public string GetAudioGrab(ThemeTypes _itemType) { int t = GetBitmaskToIndex((int)_itemType); return GetAudio(audioDataThemesGrab, t, _itemType.ToString()); }
	public string GetAudioPickup(ThemeTypes _itemType) { int t = GetBitmaskToIndex((int)_itemType); return GetAudio(audioDataThemesPickup, t, _itemType.ToString()); }
	public string GetAudioDrop(ThemeTypes _itemType) { int t = GetBitmaskToIndex((int)_itemType); return GetAudio(audioDataThemesDrop, t, _itemType.ToString()); }

	public string GetAudioCategoriesTapOn(ItemCategories _itemCategory) { return GetAudio(audioDataCategoriesTapOn, (int)_itemCategory, _itemCategory.ToString()); }
	public string GetAudioCategoriesTapOff(ItemCategories _itemCategory) { return GetAudio(audioDataCategoriesTapOff, (int)_itemCategory, _itemCategory.ToString()); }
	public string GetAudioCategoriesGrab(ItemCategories _itemCategory) { return GetAudio(audioDataCategoriesGrab, (int)_itemCategory, _itemCategory.ToString()); }
	public string GetAudioCategoriesPickup(ItemCategories _itemCategory) { return GetAudio(audioDataCategoriesPickup, (int)_itemCategory, _itemCategory.ToString()); }
	public string GetAudioCategoriesDrop(ItemCategories _itemCategory) { return GetAudio(audioDataCategoriesDrop, (int)_itemCategory, _itemCategory.ToString()); }

	public string GetAudioMinigame(MinigameSoundsUI _soundID) { int t = (int)_soundID; return GetAudio(audioDataMinigames, t, _soundID.ToString()); }

	/// <summary>
	/// _data must not be null. A negative or past-the-end position yields an empty string instead
	/// of an exception, so a short table quietly plays nothing.
	/// </summary>
	public string GetAudio(AudioData[] _data, int _itemType, string _name = "NAN")
	{
		if (_itemType < 0 || _itemType >= _data.Length)
		{
			return string.Empty;
		}

		return _data[_itemType].audioName;
	}
}
