/*
 * Stores game state as JSON text files, either per account or in a global folder shared by all
 * accounts. Each SaveType picks a file-name template and a directory. Save, Load and Delete build
 * the same path from that pair and the optional file ID, so one type and ID always address one
 * file. Paths read the static CurrentUserAccountName on every call, so changing it redirects all
 * later calls. Full account deletion runs either as a coroutine on GameMaster or immediately for a
 * named account.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public class SaveDataHandler
{
	public enum SaveType
	{
		Inventory,
		Landscape,
		Room,
		LandscapeManager,
		Misc,
		GlobalData
	}

	private static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None, "[SaveDataHandler]");

	/// <summary>
	/// With persistentDataPath P, these give "P/SaveData//Global" and
	/// "P/SaveData//Accounts/Default". The doubled slash comes from the trailing slash in
	/// SaveFolderName.
	/// </summary>
	public static string GlobalSaveDirectory { get { return Application.persistentDataPath + "/" + SaveFolderName + "/Global"; } }
	public static string SaveDataDirectory { get { return Application.persistentDataPath + "/" + SaveFolderName + "/Accounts/" + CurrentUserAccountName; } }
	public static string CurrentUserAccountName = "Default";
	public static string SaveFolderName = "SaveData/";
	public static string SaveExtension = ".txt";

	/// <summary>
	/// These names copy SaveExtension once, when the type is initialised, so changing SaveExtension
	/// later does not change them.
	/// </summary>
	public static string InventorySaveName = "Inventory" + SaveExtension;
	/// <summary>
	/// {0} takes the file ID: ID "3" gives "Landscape3.txt", and the default empty ID gives
	/// "Landscape.txt".
	/// </summary>
	public static string LandscapeSaveName = "Landscape{0}" + SaveExtension;
	public static string RoomSaveName = "Room{0}" + SaveExtension;
	public static string LandscapeManagerSaveName = "LandscapeManager" + SaveExtension;
	public static string MiscSaveName = "Misc_{0}" + SaveExtension;
	public static string GlobalSaveName = "Global_{0}" + SaveExtension;

	public static string[] Accounts { get; private set; }
	public static bool IsDemoProfile { get; private set; }
	public static void SaveData<T>(T _data, SaveType _saveType, string _fileID = "")
	{
		// Null data is skipped silently inside SaveDataInternal. An unknown type only logs an
		// error and writes nothing.
		switch (_saveType) {
			case SaveType.Inventory:
					SaveDataInternal(SaveDataDirectory, InventorySaveName, _data);
				break;
			case SaveType.Landscape:
					SaveDataInternal(SaveDataDirectory, string.Format(LandscapeSaveName, _fileID), _data);
				break;
			case SaveType.Room:
					SaveDataInternal(SaveDataDirectory, string.Format(RoomSaveName,_fileID), _data);
				break;
			case SaveType.LandscapeManager:
					SaveDataInternal(SaveDataDirectory, LandscapeManagerSaveName, _data);
				break;
			case SaveType.Misc:
					SaveDataInternal(SaveDataDirectory, string.Format(MiscSaveName, _fileID), _data);
				break;
			case SaveType.GlobalData:
					SaveDataInternal(GlobalSaveDirectory, string.Format(GlobalSaveName, _fileID), _data);
				break;
			default:
					Debug.LogError("Unhandled Save Type " + _saveType);
				break;
		}
	}

	public static bool LoadData<T>(SaveType _saveType, out T _loadData, string _fileID = "")
	{
		// The out value is set first so the default branch can return false with a default result.
		_loadData = default;
		switch (_saveType) {
			case SaveType.Inventory: return LoadDataInternal(SaveDataDirectory, InventorySaveName, out _loadData);
			case SaveType.Landscape: return LoadDataInternal(SaveDataDirectory, string.Format(LandscapeSaveName, _fileID), out _loadData);
			case SaveType.Room: return LoadDataInternal(SaveDataDirectory, string.Format(RoomSaveName, _fileID), out _loadData);
			case SaveType.LandscapeManager: return LoadDataInternal(SaveDataDirectory, LandscapeManagerSaveName, out _loadData);
			case SaveType.Misc: return LoadDataInternal(SaveDataDirectory, string.Format(MiscSaveName, _fileID), out _loadData);
			case SaveType.GlobalData: return LoadDataInternal(GlobalSaveDirectory, string.Format(GlobalSaveName, _fileID), out _loadData);
			default: return false;
		}
	}

	public static void DeleteData(SaveType _saveType, string _fileID = "") {
		switch(_saveType) {
			case SaveType.Inventory: DeleteDataInternal(SaveDataDirectory, InventorySaveName); break;
			case SaveType.Landscape: DeleteDataInternal(SaveDataDirectory, string.Format(LandscapeSaveName, _fileID)); break;
			case SaveType.Room: DeleteDataInternal(SaveDataDirectory, string.Format(RoomSaveName, _fileID)); break;
			case SaveType.LandscapeManager: DeleteDataInternal(SaveDataDirectory, LandscapeManagerSaveName); break;
			case SaveType.Misc: DeleteDataInternal(SaveDataDirectory, string.Format(MiscSaveName, _fileID)); break;
			case SaveType.GlobalData: DeleteDataInternal(GlobalSaveDirectory, string.Format(GlobalSaveName, _fileID)); break;
		}
	}

	public static void DeleteGlobalData() {
		if (!Directory.Exists(GlobalSaveDirectory))
			return;

		// This removes the whole global folder recursively, covering every GlobalData file ID at
		// once.
		Directory.Delete(GlobalSaveDirectory, true);
	}

	public static void DeleteSaveDataData(Action _finishedDelegate)
	{
		// Needs GameMaster.instance to exist and be able to run coroutines; the callback fires
		// when deletion finishes.
		GameMaster.instance.StartCoroutine(DeleteAllDataInternal(_finishedDelegate));
	}

	public static void DeleteSaveDataImmediate(string _accountName)
	{
		// The account name is switched temporarily so SaveDataDirectory points at the target
		// account, and it is restored on both exit paths. IsDemoProfile is set false and not
		// restored.
		string originalAccountName = CurrentUserAccountName;
		CurrentUserAccountName = _accountName;
		IsDemoProfile = false;
		if (!Directory.Exists(SaveDataDirectory)) {
			CurrentUserAccountName = originalAccountName;
			return;
		}

		Directory.Delete(SaveDataDirectory, true);
		CurrentUserAccountName = originalAccountName;
	}

	private static IEnumerator DeleteAllDataInternal(Action _finishedDelegate)
	{
		if (!Directory.Exists(SaveDataDirectory))
		{
			_finishedDelegate?.Invoke();
			yield break;
		}
		Directory.Delete(SaveDataDirectory, true);

		// The loop checks once per frame and yields until the folder no longer exists, and only
		// then invokes the callback.
		while(Directory.Exists(SaveDataDirectory)) {
			yield return null;
		}

		_finishedDelegate?.Invoke();
	}

	private static void SaveDataInternal<T>(string _saveDir, string _saveName, T _data)
	{
		if (_data == null)
		{
			return;
		}

		if (!Directory.Exists(_saveDir))
		{
			Directory.CreateDirectory(_saveDir);
		}
		// Uses Newtonsoft defaults, and WriteAllText replaces any existing file with the same
		// name.
		string serializedData = JsonConvert.SerializeObject(_data);
		File.WriteAllText(_saveDir + "/" + _saveName, serializedData);
		logger.Log("Saved to: " + _saveDir + "/" + _saveName);
	}

	private static bool LoadDataInternal<T>(string _saveDir, string _saveName, out T _loadData)
	{
		if (!File.Exists(_saveDir + "/" + _saveName))
		{
			_loadData = default;
			return false;
		}

		// Parse errors from Newtonsoft propagate to the caller. A file containing JSON null still
		// returns true with a null result.
		_loadData = JsonConvert.DeserializeObject<T>(File.ReadAllText(_saveDir + "/" + _saveName));
		logger.Log("Loaded from: " + _saveDir + "/" + _saveName);

		return true;
	}

	private static void DeleteDataInternal(string _saveDir, string _saveName) {
		// File.Delete does nothing for a missing file but throws if the directory itself is
		// missing.
		File.Delete(_saveDir + "/" + _saveName);
	}
}
