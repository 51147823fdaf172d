/*
 * Stores and restores a game world and per-player data as binary ".rgd" files under a per-account
 * folder, and runs a timed autosave on the host. Saving gathers live scene state into an RGD_Game
 * through CreateRGDGame and writes it into a dated "-Latest" folder. The previous "-Latest" folder
 * is renamed by dropping its suffix, and the oldest dated folder is pruned once a world holds more
 * than eight. Loading reads files back through Load<T>, and RestoreRGDGame rebuilds quests,
 * spawned items, chunk data, landmarks, blocks and manager behaviours in a fixed order. All path
 * statics are set in Start, so any file access needs Start to have run first; the object index
 * counter and the cached user list are static, shared by every method and partly reset on each
 * scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveAndLoad : MonoBehaviour, SceneEventInterface
{
	/// <summary>
	/// Keeps one surviving instance: the static flag outlives scene changes, so any later copy
	/// destroys its own GameObject and returns before it registers itself or subscribes to file
	/// errors.
	/// </summary>
	private void Awake()
	{
		if (SaveAndLoad.initialized)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		SaveAndLoad.initialized = true;
		ComponentManager<SaveAndLoad>.Value = this;
		this.startScene = SceneManager.GetActiveScene();
		// Any start scene other than the menu counts as a quick start. That scene is recorded as
		// the game scene and treated as a new game, and SaveWorld then writes under the fixed name
		// "QuickStartGame".
		GameManager.QuickStartGame = (this.startScene.name != Raft_Network.MenuSceneName);
		if (GameManager.QuickStartGame)
		{
			Raft_Network.GameSceneName = this.startScene.name;
			GameManager.IsInNewGame = true;
		}
		// The matching unsubscribe is in OnDestroy; a destroyed duplicate returns before this line
		// and so never subscribes.
		FileManager.OnFileSystemError += this.SystemFailureDisplay;
		DontDestroyOnLoadManager.AddGameObject(base.gameObject);
	}

	private void Start()
	{
		// Each Steam account gets its own folder under persistentDataPath, named from its numeric
		// Steam ID. World saves, player data and the old-format backup folder all sit below it,
		// and these statics stay null until this method has run.
		SaveAndLoad.AppPath = Application.persistentDataPath + "/User/User_" + Steamworks.SteamUser.GetSteamID().m_SteamID + "/";
		SaveAndLoad.WorldPath = SaveAndLoad.AppPath + "World/";
		SaveAndLoad.PlayerPath = SaveAndLoad.AppPath + "Player/";
		SaveAndLoad.RGDUserPath = SaveAndLoad.PlayerPath + "RGD_Users.rgd";
		SaveAndLoad.BackupFolderName = "OldSaveSystem-Backup";
		SaveAndLoad.BackupFolderPath = SaveAndLoad.WorldPath + "/" + SaveAndLoad.BackupFolderName;
		// Parent folders are created first, then the world, player and backup folders;
		// CreateDirectory leaves existing folders alone.
		this.CreateDirectory(Application.persistentDataPath + "/User");
		this.CreateDirectory(SaveAndLoad.AppPath);
		this.CreateNecessaryLoadDirectories();
	}

	private void OnDestroy()
	{
		FileManager.OnFileSystemError -= this.SystemFailureDisplay;
	}

	private void Update()
	{
		this.HandleAutoSave();
	}

	/// <summary>
	/// Only the host with autosave enabled counts time, and only outside the menu and outside
	/// quick-start sessions. With the default delay of 600 seconds, the timer adds each frame's
	/// deltaTime until it reaches 600, resets to zero (dropping any overshoot), and saves while
	/// asking the other peers to save too.
	/// </summary>
	private void HandleAutoSave()
	{
		if (!GeneralSettingsBox.AutoSave || !Raft_Network.IsHost)
		{
			return;
		}
		if (!Raft_Network.InMenuScene && !GameManager.QuickStartGame)
		{
			this.autoSaveTimer += Time.deltaTime;
			if (this.autoSaveTimer >= this.autoSaveTimeDelay)
			{
				this.autoSaveTimer = 0f;
				this.SaveGame(true);
			}
		}
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		// A scene load clears per-session state: the AI restore callback, the loading flag, the
		// world GUID, the object index counter and the autosave timer. Indices handed out in the
		// next session therefore start at 1 unless a restored save sets the counter.
		if (sceneEvent == SceneEvent.Load)
		{
			SaveAndLoad.LoadRGDAINetworkBehaviours = null;
			SaveAndLoad.IsGameLoading = false;
			SaveAndLoad.WorldGuid = Guid.Empty;
			SaveAndLoad.globalObjectIndex = 0U;
			this.autoSaveTimer = 0f;
		}
	}

	/// <summary>
	/// Fills and shows the file-access error window. The window must contain an InputField for the
	/// exception text, a child named "Unathorized File Title" with a Text for the title, and an
	/// OpenURL component that receives the link.
	/// </summary>
	public void SystemFailureDisplay(Exception e, string windowName, string url)
	{
		Helper.LogBuild("Something went wrong with file access " + e.Message);
		this.unauthorizedExceptionWindow.SetActive(true);
		this.unauthorizedExceptionWindow.GetComponentInChildren<InputField>().text = e.ToString();
		this.unauthorizedExceptionWindow.transform.FindChildRecursively("Unathorized File Title").GetComponent<Text>().text = windowName;
		this.unauthorizedExceptionWindow.GetComponentInChildren<OpenURL>().url = url;
	}

	/// <summary>
	/// True only when the cached user list holds an entry for this player's Steam ID under the
	/// current WorldGuid. The list is read from disk on first use; a null player or a failed read
	/// gives false.
	/// </summary>
	public bool PlayerSaveExistsInWorld(Network_Player player)
	{
		if (player == null)
		{
			return false;
		}
		if (SaveAndLoad.rgd_users == null)
		{
			this.LoadRGDUsers();
		}
		return SaveAndLoad.rgd_users != null && SaveAndLoad.rgd_users.GetUser(SaveAndLoad.WorldGuid, player.steamID.m_SteamID) != null;
	}

	/// <summary>
	/// folderPath is joined directly to file names, so it must end in a separator. Files that fail
	/// to load are skipped. The rest are sorted by lastPlayedDateTicks ascending and then reversed,
	/// so index 0 is the most recently played game; for example, ticks 100, 300, 200 come back as
	/// 300, 200, 100.
	/// </summary>
	public RGD_Game[] GetRGDGamesFromFolder(string folderPath)
	{
		List<RGD_Game> list = new List<RGD_Game>();
		FileInfo[] allRGDFileInfoFromFolder = this.GetAllRGDFileInfoFromFolder(folderPath);
		for (int i = 0; i < allRGDFileInfoFromFolder.Length; i++)
		{
			if (allRGDFileInfoFromFolder[i] != null)
			{
				RGD_Game rgd_Game = this.Load<RGD_Game>(folderPath + allRGDFileInfoFromFolder[i].Name);
				if (rgd_Game != null)
				{
					list.Add(rgd_Game);
				}
			}
		}
		list = (from g in list
		orderby g.lastPlayedDateTicks
		select g).ToList<RGD_Game>();
		list.Reverse();
		return list.ToArray();
	}

	/// <summary>
	/// Keeps files whose extension is exactly ".rgd". The comparison is case-sensitive, so
	/// "save.RGD" is left out, and a nonexistent folder makes GetFiles throw.
	/// </summary>
	public FileInfo[] GetAllRGDFileInfoFromFolder(string folderPath)
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
		FileInfo[] files = directoryInfo.GetFiles();
		List<FileInfo> list = new List<FileInfo>();
		foreach (FileInfo fileInfo in files)
		{
			if (fileInfo.Extension == ".rgd")
			{
				list.Add(fileInfo);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Scans the immediate subfolders whose names parse with the save date format and returns the
	/// full path of the earliest one. IsDateTimeNewer(a, b) is true when a is before b, so a parsed
	/// date replaces the current pick only if it is earlier. Names that do not parse are ignored,
	/// and with none parseable the result is an empty string, which CheckSaveLimit reads as nothing
	/// to delete.
	/// </summary>
	public string FindOldestSaveFromFolder(DirectoryInfo dirInfo)
	{
		DirectoryInfo[] directories = dirInfo.GetDirectories();
		DateTime oldestDateTime = DateTime.MaxValue;
		string result = "";
		foreach (DirectoryInfo directoryInfo in directories)
		{
			DateTime dateTime;
			if (SaveAndLoad.ConvertStringToDateTime(directoryInfo.Name, out dateTime) && this.IsDateTimeNewer(dateTime, oldestDateTime))
			{
				oldestDateTime = dateTime;
				result = directoryInfo.FullName;
			}
		}
		return result;
	}

	/// <summary>
	/// Looks first at subfolders ending in "-Latest" that hold at least one file and picks the one
	/// whose stripped name parses to the latest date. From it, the most recently played game is
	/// returned, or null if none of its files load. Without such a folder, it falls back to the
	/// latest-dated subfolder of any name. rgdGameDirInfo receives the chosen folder even when no
	/// game could be loaded from it.
	/// </summary>
	public RGD_Game GetLatestRGDGameFromBackupFolders(DirectoryInfo worldDirInfo, out DirectoryInfo rgdGameDirInfo)
	{
		rgdGameDirInfo = null;
		DirectoryInfo[] directories = worldDirInfo.GetDirectories();
		List<DirectoryInfo> list = new List<DirectoryInfo>();
		foreach (DirectoryInfo directoryInfo in directories)
		{
			if (directoryInfo.FullName.EndsWith(SaveAndLoad.latestStringNameEnding))
			{
				list.Add(directoryInfo);
			}
		}
		// Starts at MinValue so the first parsed date wins. A name that fails to parse also yields
		// MinValue, and IsDateTimeNewer(MinValue, MinValue) is false, so such folders are never
		// picked.
		DateTime minValue = DateTime.MinValue;
		string text = string.Empty;
		foreach (DirectoryInfo directoryInfo2 in list)
		{
			if (directoryInfo2.GetFiles().Length != 0)
			{
				DateTime dateTime;
				SaveAndLoad.ConvertBackupFolderNameToDateTime(directoryInfo2.Name, out dateTime);
				if (this.IsDateTimeNewer(minValue, dateTime))
				{
					minValue = dateTime;
					text = directoryInfo2.FullName;
				}
			}
		}
		// Both outcomes of the "-Latest" branch return, so the fallback below runs exactly when no
		// non-empty "-Latest" folder was found.
		bool flag = false;
		if (text != string.Empty)
		{
			rgdGameDirInfo = new DirectoryInfo(text);
			RGD_Game[] rgdgamesFromFolder = this.GetRGDGamesFromFolder(text + "/");
			if (rgdgamesFromFolder.Length != 0)
			{
				flag = true;
				return rgdgamesFromFolder[0];
			}
			flag = false;
			return null;
		}
		if (!flag)
		{
			string path = string.Empty;
			DateTime minValue2 = DateTime.MinValue;
			// The fallback compares with CompareTo directly; unparseable names give MinValue,
			// never exceed the starting value and are never picked, and an empty folder list
			// leaves path empty.
			foreach (DirectoryInfo directoryInfo3 in directories)
			{
				DateTime dateTime2;
				SaveAndLoad.ConvertBackupFolderNameToDateTime(directoryInfo3.Name, out dateTime2);
				if (dateTime2.CompareTo(minValue2) > 0)
				{
					minValue2 = dateTime2;
					path = directoryInfo3.FullName;
				}
			}
			if (path != string.Empty)
			{
				DirectoryInfo directoryInfo4 = new DirectoryInfo(path);
				rgdGameDirInfo = directoryInfo4;
				RGD_Game[] rgdgamesFromFolder2 = this.GetRGDGamesFromFolder(directoryInfo4.FullName + "/");
				if (rgdgamesFromFolder2.Length != 0)
				{
					return rgdgamesFromFolder2[0];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first subfolder, in the order GetDirectories lists them, whose path ends with
	/// "-Latest". With none it returns the literal string "null", not a null reference, and
	/// SaveWorld tests for that exact string.
	/// </summary>
	private string GetLatestSaveDirectoryPath(string folderPath)
	{
		string[] directories = Directory.GetDirectories(folderPath);
		for (int i = 0; i < directories.Length; i++)
		{
			if (directories[i].EndsWith(SaveAndLoad.latestStringNameEnding))
			{
				return directories[i];
			}
		}
		return "null";
	}

	/// <summary>
	/// Removes at most one folder per call: when the subfolder count exceeds limit, the earliest
	/// dated folder is deleted with its contents. With limit 8, a ninth folder triggers one
	/// deletion and leaves eight; a count of ten drops to nine after one call. A failed delete is
	/// only logged.
	/// </summary>
	private void CheckSaveLimit(string folderPath, int limit)
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
		DirectoryInfo[] directories = directoryInfo.GetDirectories();
		string text = string.Empty;
		if (directories.Length > limit)
		{
			text = this.FindOldestSaveFromFolder(directoryInfo);
		}
		if (text != string.Empty)
		{
			try
			{
				Directory.Delete(text, true);
			}
			catch (Exception message)
			{
				Debug.Log(message);
			}
		}
	}

	/// <summary>
	/// Strips one trailing "-Latest" before parsing, so "&lt;date&gt;-Latest" and "&lt;date&gt;"
	/// give the same DateTime. Returns false when the rest does not match the save date format
	/// exactly.
	/// </summary>
	public static bool ConvertBackupFolderNameToDateTime(string backupFolderName, out DateTime dateTime)
	{
		if (backupFolderName.EndsWith(SaveAndLoad.latestStringNameEnding))
		{
			backupFolderName = backupFolderName.Substring(0, backupFolderName.Length - SaveAndLoad.latestStringNameEnding.Length);
		}
		return SaveAndLoad.ConvertStringToDateTime(backupFolderName, out dateTime);
	}

	/// <summary>
	/// TryParseExact with a null provider uses the current culture and AssumeLocal reads the text
	/// as local time. On failure dateTime is DateTime.MinValue and false is returned.
	/// </summary>
	private static bool ConvertStringToDateTime(string dateString, out DateTime dateTime)
	{
		bool result = false;
		if (DateTime.TryParseExact(dateString, SaveAndLoad.dateTimeFormattingSaveFile, null, DateTimeStyles.AssumeLocal, out dateTime))
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// True when a is strictly earlier than b; equal values give false.
	/// </summary>
	private bool IsDateTimeNewer(DateTime a, DateTime b)
	{
		return a.CompareTo(b) < 0;
	}

	/// <summary>
	/// Needs WorldPath, PlayerPath and BackupFolderPath to be set, which happens in Start.
	/// </summary>
	public void CreateNecessaryLoadDirectories()
	{
		this.CreateDirectory(SaveAndLoad.WorldPath);
		this.CreateDirectory(SaveAndLoad.PlayerPath);
		this.CreateDirectory(SaveAndLoad.BackupFolderPath);
	}

	private void CreateDirectoryAndMoveFile(string filePath, string directoryPath)
	{
		this.CreateDirectory(directoryPath);
		File.Move(filePath, directoryPath);
	}

	/// <summary>
	/// Returns the new DirectoryInfo only when a folder was actually created. An existing folder,
	/// or a failure that is logged as a warning instead of thrown, gives null; the callers here
	/// ignore the result.
	/// </summary>
	private DirectoryInfo CreateDirectory(string path)
	{
		try
		{
			if (!Directory.Exists(path))
			{
				return Directory.CreateDirectory(path);
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex.ToString() + " _|_ " + ex.Message);
		}
		return null;
	}

	/// <summary>
	/// Builds "&lt;root&gt;/&lt;time in save date format&gt;" with no "-Latest" suffix; callers
	/// append it when needed. The hour uses H, so it is not zero-padded: 9:05 gives "9.05" in the
	/// time part.
	/// </summary>
	private string CreateSaveDateFolderPath(string rootFolderPath, DateTime time)
	{
		return rootFolderPath + "/" + time.ToString(SaveAndLoad.dateTimeFormattingSaveFile);
	}

	/// <summary>
	/// Moves a folder tree by walking it with an explicit stack instead of recursion. Each popped
	/// pair creates its target and moves every file in, first deleting any same-named file there,
	/// so an existing target is merged and overwritten file by file. Subfolders are pushed with
	/// matching target paths. The source tree is deleted only after the stack empties, and any
	/// exception goes to the caller with the tree partly moved.
	/// </summary>
	private void MoveDirectory(string source, string target)
	{
		Stack<SaveAndLoad.Folders> stack = new Stack<SaveAndLoad.Folders>();
		stack.Push(new SaveAndLoad.Folders(source, target));
		while (stack.Count > 0)
		{
			SaveAndLoad.Folders folders = stack.Pop();
			Directory.CreateDirectory(folders.Target);
			string[] files = Directory.GetFiles(folders.Source, "*.*");
			for (int i = 0; i < files.Length; i++)
			{
				string text = Path.Combine(folders.Target, Path.GetFileName(files[i]));
				if (File.Exists(text))
				{
					File.Delete(text);
				}
				File.Move(files[i], text);
			}
			string[] directories = Directory.GetDirectories(folders.Source);
			for (int i = 0; i < directories.Length; i++)
			{
				stack.Push(new SaveAndLoad.Folders(directories[i], Path.Combine(folders.Target, Path.GetFileName(directories[i]))));
			}
		}
		Directory.Delete(source, true);
	}

	/// <summary>
	/// Converts each loose ".rgd" file lying directly in WorldPath, the flat layout, into the
	/// per-world folder layout.
	/// </summary>
	public void ConvertAllOldSavesToNewFormat()
	{
		FileInfo[] allRGDFileInfoFromFolder = this.GetAllRGDFileInfoFromFolder(SaveAndLoad.WorldPath);
		for (int i = 0; i < allRGDFileInfoFromFolder.Length; i++)
		{
			this.ConvertOldSaveFileIntoNewFormat(allRGDFileInfoFromFolder[i]);
		}
	}

	/// <summary>
	/// Drops the last four characters (".rgd") to get the world name, and skips any name that still
	/// contains a period. For example, "MyRaft.rgd" ends up as WorldPath/MyRaft/&lt;now in save
	/// date format&gt;-Latest/MyRaft.rgd, with a copy left in the backup folder.
	/// </summary>
	private void ConvertOldSaveFileIntoNewFormat(FileInfo fi)
	{
		string name = fi.Name;
		string text = name.Substring(0, name.Length - 4);
		if (text.Contains("."))
		{
			Debug.Log("File " + text + " has '.'(period symbol) in name");
			return;
		}
		string text2 = fi.DirectoryName + "/" + text;
		bool flag = false;
		string[] files = null;
		// Both listings are guarded because the world folder may not exist yet. On failure the
		// arrays stay null and count as empty below.
		try
		{
			files = Directory.GetFiles(text2);
		}
		catch (Exception)
		{
		}
		string[] directories = null;
		try
		{
			directories = Directory.GetDirectories(text2);
		}
		catch (Exception)
		{
		}
		// An existing folder with any file or subfolder means this world is already in folder
		// form, so the loose file is left untouched.
		if (Directory.Exists(text2))
		{
			if ((files != null && files.Length != 0) || (directories != null && directories.Length != 0))
			{
				flag = true;
			}
		}
		else
		{
			this.CreateDirectory(text2);
		}
		if (flag)
		{
			return;
		}
		// The backup copy is made before the move. If a same-named file is already in the backup
		// folder, CopyTo throws, the exception is only logged, and the move still goes ahead.
		string text3 = this.CreateSaveDateFolderPath(text2, DateTime.Now) + SaveAndLoad.latestStringNameEnding;
		try
		{
			fi.CopyTo(SaveAndLoad.BackupFolderPath + "/" + name);
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
		this.CreateDirectory(text3);
		// MoveTo fails when the target file exists; that case is logged and the loose file stays
		// in WorldPath.
		try
		{
			fi.MoveTo(text3 + "/" + name);
		}
		catch (Exception arg)
		{
			Debug.Log(string.Concat(new object[]
			{
				"Save file already existed at path ",
				text3,
				"\n",
				arg
			}));
		}
	}

	/// <summary>
	/// Pre-increments the shared counter, so after a reset to 0 the first index handed out is 1.
	/// After a restore the counter holds the saved biggestObjectIndex, so the next index is one
	/// past it. In the default unchecked context, incrementing uint.MaxValue wraps to 0.
	/// </summary>
	public static uint GetUniqueObjectIndex()
	{
		uint num = SaveAndLoad.globalObjectIndex + 1U;
		SaveAndLoad.globalObjectIndex = num;
		return num;
	}

	/// <summary>
	/// The int is cast to uint, so a negative saved value becomes a very large index.
	/// </summary>
	private void SetNewGlobalObjectIndex(int newIndex)
	{
		SaveAndLoad.globalObjectIndex = (uint)newIndex;
	}

	/// <summary>
	/// Appends ".rgd" if absent and writes the whole object graph with BinaryFormatter. When
	/// FileManager.CreateFile returns null, nothing is written and no error is raised here.
	/// </summary>
	private void Save(string filename, RGD raftgamedata)
	{
		if (!filename.EndsWith(".rgd"))
		{
			filename += ".rgd";
		}
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		FileStream fileStream = FileManager.CreateFile(filename);
		if (fileStream != null)
		{
			binaryFormatter.Serialize(fileStream, raftgamedata);
			fileStream.Close();
		}
	}

	/// <summary>
	/// Returns default(T), which is null for the RGD classes, when the file is absent, cannot be
	/// opened or fails to deserialize. Errors are logged, not thrown. The GameTypeBinder on the
	/// formatter decides which type each stored type name is read back into.
	/// </summary>
	public T Load<T>(string filename)
	{
		if (!filename.EndsWith(".rgd"))
		{
			filename += ".rgd";
		}
		if (File.Exists(filename))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new GameTypeBinder();
			FileStream fileStream = FileManager.OpenFile(filename, FileMode.Open);
			bool flag = false;
			T result = default(T);
			if (fileStream != null)
			{
				try
				{
					// A stored object that is not a T throws InvalidCastException inside the try,
					// and that is handled the same way as a corrupt file.
					result = (T)((object)binaryFormatter.Deserialize(fileStream));
				}
				catch (Exception message)
				{
					flag = true;
					Debug.Log(message);
					fileStream.Close();
				}
				fileStream.Close();
			}
			else
			{
				flag = true;
			}
			if (!flag)
			{
				return result;
			}
		}
		return default(T);
	}

	/// <summary>
	/// Every peer saves its own user record, but only the host writes the world file, and Steam
	/// stats are stored on each call. When sendRemoteMessage is true, the host sends a reliable
	/// Save message to all other peers, while a client sends it only to the host.
	/// </summary>
	public void SaveGame(bool sendRemoteMessage)
	{
		CanvasHelper value = ComponentManager<CanvasHelper>.Value;
		if (value != null)
		{
			value.SaveGameIcon(2f);
		}
		if (Raft_Network.IsHost)
		{
			this.SaveWorld();
		}
		this.SaveUser();
		Steamworks.SteamUserStats.StoreStats();
		if (sendRemoteMessage)
		{
			Raft_Network value2 = ComponentManager<Raft_Network>.Value;
			if (value2 != null)
			{
				if (Raft_Network.IsHost)
				{
					value2.RPC(new Message(Messages.Save), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					return;
				}
				value2.SendP2P(value2.HostID, new Message(Messages.Save), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	/// <summary>
	/// The local player is looked up once and kept in a static field. The user list is loaded or
	/// created if needed, the local player's entry for the current WorldGuid goes in through
	/// AddUser, and the whole list is written back to RGDUserPath.
	/// </summary>
	private void SaveUser()
	{
		if (SaveAndLoad.localPlayer == null)
		{
			SaveAndLoad.localPlayer = ComponentManager<Network_Player>.Value;
		}
		if (SaveAndLoad.localPlayer != null)
		{
			if (SaveAndLoad.rgd_users == null)
			{
				this.LoadRGDUsers();
				if (SaveAndLoad.rgd_users == null)
				{
					SaveAndLoad.rgd_users = new RGD_Users();
				}
			}
			if (SaveAndLoad.rgd_users != null)
			{
				SaveAndLoad.rgd_users.AddUser(SaveAndLoad.WorldGuid, SaveAndLoad.localPlayer);
				this.Save(SaveAndLoad.RGDUserPath, SaveAndLoad.rgd_users);
				Helper.LogBuild("Saving User");
			}
		}
	}

	/// <summary>
	/// Each world has a folder named after CurrentGameFileName that holds dated save folders. The
	/// current "-Latest" folder is renamed by moving its contents to the same path without the
	/// suffix. A new "&lt;now&gt;-Latest" folder then receives the fresh save, and the oldest dated
	/// folder is pruned once there are more than 8. Saves in the same minute share a folder name,
	/// so demoted contents merge into an existing plain folder of that minute and overwrite
	/// same-named files.
	/// </summary>
	private void SaveWorld()
	{
		Helper.LogBuild("Saving world");
		if (GameManager.QuickStartGame)
		{
			SaveAndLoad.CurrentGameFileName = "QuickStartGame";
		}
		DateTime now = DateTime.Now;
		string path = SaveAndLoad.WorldPath + SaveAndLoad.CurrentGameFileName;
		string path2 = this.CreateSaveDateFolderPath(path, now);
		this.CreateDirectory(path);
		string latestSaveDirectoryPath = this.GetLatestSaveDirectoryPath(path);
		// Replace removes every "-Latest" in the path. For the "null" sentinel the result is never
		// used because the move is skipped.
		string newPath = latestSaveDirectoryPath.Replace(SaveAndLoad.latestStringNameEnding, "");
		if (!latestSaveDirectoryPath.Equals("null"))
		{
			try
			{
				this.MoveDirectory(latestSaveDirectoryPath, newPath);
			}
			catch (Exception message)
			{
				// A failed rename is only logged and the new save is still written.
				Debug.Log(message.Message);
			}
		}
		this.CreateDirectory(path2 + SaveAndLoad.latestStringNameEnding);
		RGD_Game saveFile = this.CreateRGDGame();
		// path2 + "-Latest/" is the folder created just above, and Save adds ".rgd" to the world
		// name.
		this.Save(path2 + "-Latest/" + SaveAndLoad.CurrentGameFileName, saveFile);
		// The literal 8 equals saveBackupCount.
		this.CheckSaveLimit(SaveAndLoad.WorldPath + SaveAndLoad.CurrentGameFileName + "/", 8);
	}

	/// <summary>
	/// Applies the stored entry for the local player's Steam ID under the current WorldGuid to that
	/// player; without an entry the player keeps its current state.
	/// </summary>
	public void RestoreUser()
	{
		if (SaveAndLoad.rgd_users == null)
		{
			this.LoadRGDUsers();
		}
		Network_Player value = ComponentManager<Network_Player>.Value;
		RGD_User user = SaveAndLoad.rgd_users.GetUser(SaveAndLoad.WorldGuid, value.steamID.m_SteamID);
		if (user != null)
		{
			user.rgdPlayer.RestorePlayer(value);
		}
	}

	/// <summary>
	/// Waits delay seconds, then looks up the TextWriterObject registered under the saved
	/// connectedObjectIndex and restores its state. If nothing is registered under that index by
	/// then, the record is dropped.
	/// </summary>
	private IEnumerator LoadTextWriterLate(RGD_TextWriterObject rgdTextWriter, float delay)
	{
		yield return new WaitForSeconds(delay);
		MonoBehaviour_ID_Network networkIDFromObjectIndex = NetworkIDManager.GetNetworkIDFromObjectIndex<TextWriterObject>(rgdTextWriter.connectedObjectIndex);
		if (networkIDFromObjectIndex != null)
		{
			TextWriterObject textWriter = networkIDFromObjectIndex as TextWriterObject;
			rgdTextWriter.RestoreTextWriterObject(textWriter);
		}
		yield break;
	}

	/// <summary>
	/// Returns null for a null record, or when ItemManager has no item for the index that
	/// OutdatedObjectFixer returns. That call maps the stored block index and sets oldObject by
	/// ref. A result of -1 passes the record to PerformObjectFixForNonCreatedBlock, and oldObject
	/// sends the created block to PerformObjectFixForCreatedBlock. The saved block and networked
	/// object indices are reused, while the behaviour index is newly taken from
	/// NetworkUpdateManager.
	/// </summary>
	private Block RestoreBlock(BlockCreator blockCreator, RGD_Block rgdBlock)
	{
		if (rgdBlock == null)
		{
			return null;
		}
		bool oldObject = false;
		int fixedObjectUniqueIndex = OutdatedObjectFixer.GetFixedObjectUniqueIndex(rgdBlock.BlockIndex, ref oldObject);
		if (fixedObjectUniqueIndex == -1)
		{
			OutdatedObjectFixer.PerformObjectFixForNonCreatedBlock(rgdBlock.BlockIndex, rgdBlock);
		}
		Item_Base itemByIndex = ItemManager.GetItemByIndex(fixedObjectUniqueIndex);
		if (itemByIndex == null)
		{
			return null;
		}
		Block block = blockCreator.CreateBlock(itemByIndex, rgdBlock.LocalBlockPosition, rgdBlock.LocalBlockRotation, rgdBlock.DPSType, -1, true, rgdBlock.BlockObjectIndex, rgdBlock.NetworkedObjectIndex, NetworkUpdateManager.GetUniqueBehaviourIndex());
		rgdBlock.RestoreBlock(block);
		if (oldObject)
		{
			OutdatedObjectFixer.PerformObjectFixForCreatedBlock(rgdBlock.BlockIndex, block);
		}
		return block;
	}

	/// <summary>
	/// An absent file gives an empty list. A file that exists but fails to load leaves rgd_users
	/// null; SaveUser then creates an empty list and PlayerSaveExistsInWorld returns false.
	/// </summary>
	private void LoadRGDUsers()
	{
		if (File.Exists(SaveAndLoad.RGDUserPath))
		{
			SaveAndLoad.rgd_users = this.Load<RGD_Users>(SaveAndLoad.RGDUserPath);
			return;
		}
		SaveAndLoad.rgd_users = new RGD_Users();
	}

	/// <summary>
	/// Builds a snapshot of the running game for SaveWorld. It collects quest items, quests, world
	/// events, every item currently spawned by each spawner, landmarks, all serializable
	/// behaviours, the world record with chunk data, research, notebook and trader reputation.
	/// </summary>
	private RGD_Game CreateRGDGame()
	{
		RGD_Game rgd_Game = new RGD_Game();
		DateTime now = DateTime.Now;
		// TrimEnd with an empty array trims trailing white space.
		rgd_Game.name = SaveAndLoad.CurrentGameFileName.TrimEnd(new char[0]);
		rgd_Game.lastPlayedDateTicks = now.Ticks;
		rgd_Game.mode = GameManager.GameMode;
		// Storing the counter lets RestoreRGDGame continue numbering past every index already in
		// the save.
		rgd_Game.biggestObjectIndex = (int)SaveAndLoad.globalObjectIndex;
		rgd_Game.timePlayedSeconds = GameManager.TimePlayed;
		// versionNumber holds the build ID, and RestoreRGDGame compares it to decide whether older
		// floating item data needs converting.
		rgd_Game.versionNumber = (uint)Settings.AppBuildID;
		QuestItem[] questItems = QuestItemManager.QuestItems;
		if (questItems != null)
		{
			foreach (QuestItem data in questItems)
			{
				if (data != null)
				{
					RGD_QuestItem item = new RGD_QuestItem(data);
					rgd_Game.landmarkQuestItems.Add(item);
				}
			}
		}
		List<Quest> quests = QuestProgressTracker.GetQuests();
		if (quests != null)
		{
			foreach (Quest data2 in quests)
			{
				if (data2 != null)
				{
					RGD_Quest item2 = new RGD_Quest(data2);
					rgd_Game.quests.Add(item2);
				}
			}
		}
		else
		{
			Debug.Log("Unable to find quest data in saving");
		}
		WorldEvent[] worldEvents = WorldEventManager.worldEvents;
		if (worldEvents != null)
		{
			foreach (WorldEvent data3 in worldEvents)
			{
				if (data3 != null)
				{
					RGD_WorldEvent item3 = new RGD_WorldEvent(data3);
					rgd_Game.worldEvents.Add(item3);
				}
			}
		}
		else
		{
			Debug.Log("Unable to find world events in saving");
		}
		ObjectSpawnerManager value = ComponentManager<ObjectSpawnerManager>.Value;
		if (value != null)
		{
			foreach (ObjectSpawner objectSpawner in value.spawners)
			{
				foreach (PickupItem_Networked pickupItem_Networked in objectSpawner.spawnedObjects)
				{
					RGD_FloatingItem item4 = new RGD_FloatingItem(pickupItem_Networked);
					rgd_Game.floatingItems.Add(item4);
				}
			}
		}
		for (int i = 0; i < WorldManager.AllLandmarks.Count; i++)
		{
			Landmark landmark = WorldManager.AllLandmarks[i];
			if (landmark != null)
			{
				// Landmarks that carry a RaftLandmark component are stored with the raft-specific
				// record type.
				RaftLandmark component = landmark.GetComponent<RaftLandmark>();
				if (component == null)
				{
					rgd_Game.landmarks.Add(new RGD_Landmark(landmark));
				}
				else
				{
					rgd_Game.landmarks.Add(new RGD_Landmark_Raft(component, landmark));
				}
			}
		}
		// FindObjectsOfType returns only active objects. Treasure points from the manager are
		// added separately, skipping inactive ones and ones already in the list so none is
		// serialized twice.
		MonoBehaviour_ID[] array = UnityEngine.Object.FindObjectsOfType<MonoBehaviour_ID>();
		TreasurePointManager value2 = ComponentManager<TreasurePointManager>.Value;
		List<MonoBehaviour_ID> list = array.ToList<MonoBehaviour_ID>();
		foreach (KeyValuePair<Transform, List<TreasurePoint>> keyValuePair in value2.treasurePoints)
		{
			for (int l = 0; l < keyValuePair.Value.Count; l++)
			{
				if (keyValuePair.Value[l] != null && keyValuePair.Value[l].gameObject.activeSelf && !list.Contains(keyValuePair.Value[l]))
				{
					list.Add(keyValuePair.Value[l]);
				}
			}
		}
		// Each behaviour adds one record from Serialize_Save, or, when that returns null, every
		// record from Serialize_SaveMultiple if there are any.
		foreach (MonoBehaviour_ID monoBehaviour_ID in list.ToArray())
		{
			if (!(monoBehaviour_ID == null))
			{
				RGD rgd = monoBehaviour_ID.Serialize_Save();
				if (rgd != null)
				{
					rgd_Game.behaviours.Add(rgd);
				}
				else
				{
					List<RGD> source = monoBehaviour_ID.Serialize_SaveMultiple();
					if (source.ContainsItems<RGD>())
					{
						rgd_Game.behaviours.AddRange(source);
					}
				}
			}
		}
		Network_Host value3 = ComponentManager<Network_Host>.Value;
		rgd_Game.world = new RGD_World(value3.skyController, value3.raft, value3.raftCollisionManager, value3.weatherManager);
		ChunkManager value4 = ComponentManager<ChunkManager>.Value;
		if (value4 != null)
		{
			// Null and corrupt chunk points are left out. An empty result is stored as null rather
			// than an empty array, and on load that counts as having no chunk data.
			List<ChunkPoint> allChunkPointsList = value4.GetAllChunkPointsList();
			List<RGD_ChunkPoint> list2 = new List<RGD_ChunkPoint>();
			foreach (ChunkPoint chunkPoint in allChunkPointsList)
			{
				if (chunkPoint != null && !chunkPoint.IsCorrupt)
				{
					RGD_ChunkPoint item5 = new RGD_ChunkPoint(chunkPoint);
					list2.Add(item5);
				}
			}
			if (list2.ContainsItems<RGD_ChunkPoint>())
			{
				rgd_Game.world.rgdChunkPoints = list2.ToArray();
			}
			else
			{
				rgd_Game.world.rgdChunkPoints = null;
			}
			// Stores each active chunk spawner's UniqueIndex as an int; RestoreRGDGame looks these
			// up again in allChunkSpawners.
			List<int> list3 = new List<int>();
			for (int m = 0; m < value4.currentSpawners.Count; m++)
			{
				list3.Add((int)value4.currentSpawners[m].UniqueIndex);
			}
			rgd_Game.world.chunkManagerSpawnerIndexes = list3.ToArray();
		}
		rgd_Game.researchTableWorld = new RGD_ResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
		NoteBook value5 = ComponentManager<NoteBook>.Value;
		rgd_Game.noteBook = new RGD_NoteBook(value5);
		// Receiver frequencies are always stored as a fresh RGD_RecieverFrequencies(0), not read
		// from the scene.
		rgd_Game.world.rgdRecieverFrequencies = new RGD_RecieverFrequencies(0);
		TradingPostUI value6 = ComponentManager<TradingPostUI>.Value;
		if (value6 != null)
		{
			rgd_Game.traderReputation = value6.CurrentReputation;
		}
		return rgd_Game;
	}

	/// <summary>
	/// Rebuilds the scene from a loaded RGD_Game while IsGameLoading is true. The object counter is
	/// set from the save before anything is created, so indices handed out during the restore never
	/// collide with saved ones. The order is quest data, floating items, chunk data and cleanup,
	/// landmarks, then behaviour records sorted by SortingOrder, then world-wide state, and finally
	/// LoadComplete.
	/// </summary>
	public void RestoreRGDGame(RGD_Game game)
	{
		SaveAndLoad.IsGameLoading = true;
		SaveAndLoad.CurrentGameFileName = game.name.TrimEnd(new char[0]);
		GameModeValueManager.SelectCurrentGameMode(game.mode);
		GameManager.TimePlayed = game.timePlayedSeconds;
		this.SetNewGlobalObjectIndex(game.biggestObjectIndex);
		if (game.landmarkQuestItems.Count > 0)
		{
			for (int i = 0; i < game.landmarkQuestItems.Count; i++)
			{
				RGD_QuestItem rgd_QuestItem = game.landmarkQuestItems[i];
				if (rgd_QuestItem != null)
				{
					QuestItem questItemFromType = QuestItemManager.GetQuestItemFromType(rgd_QuestItem.itemType);
					if (questItemFromType != null)
					{
						questItemFromType.RestoreQuestItem(rgd_QuestItem);
					}
				}
			}
		}
		else
		{
			Debug.Log("Unable to find game questsItems in savefile");
		}
		if (game.worldEvents.Count > 0)
		{
			for (int j = 0; j < game.worldEvents.Count; j++)
			{
				RGD_WorldEvent rgd_WorldEvent = game.worldEvents[j];
				if (rgd_WorldEvent != null)
				{
					WorldEvent worldEventFromType = WorldEventManager.GetWorldEventFromType(rgd_WorldEvent.eventType);
					if (worldEventFromType != null)
					{
						worldEventFromType.RestoreWorldEvent(rgd_WorldEvent);
					}
				}
			}
		}
		if (game.quests.Count > 0)
		{
			for (int k = 0; k < game.quests.Count; k++)
			{
				RGD_Quest rgd_Quest = game.quests[k];
				if (rgd_Quest != null)
				{
					Quest questByType = QuestProgressTracker.GetQuestByType(rgd_Quest.questType);
					if (questByType != null)
					{
						questByType.RestoreQuest(rgd_Quest);
					}
				}
			}
		}
		else
		{
			Debug.Log("Unable to find game quests in savefile, defaulting as old save");
			// A save without quest records is read as an older save, and its radio tower flag in
			// the world record becomes a finished quest.
			if (game.world.radioTowerReached)
			{
				QuestProgressTracker.FinishQuestRPC(QuestType.RadioTowerReached);
				Debug.Log("Setting wentToRadioTower quest to true since old save had it!");
			}
		}
		ObjectSpawnerManager value = ComponentManager<ObjectSpawnerManager>.Value;
		ChunkManager value2 = ComponentManager<ChunkManager>.Value;
		if (value != null && game.floatingItems != null)
		{
			foreach (RGD_FloatingItem rgd_FloatingItem in game.floatingItems)
			{
				bool flag = false;
				// Saves with a build ID at or below this value keep spawner and spawnable indexes
				// in an older scheme; they are converted in place, and the flag records that a
				// conversion happened.
				if (game.versionNumber <= 3602784U)
				{
					flag = OutdatedObjectFixer.ConvertSpawnerAndSpawnableIndex(ref rgd_FloatingItem.spawnerIndex, ref rgd_FloatingItem.uniqueSpawnableIndex);
				}
				ObjectSpawner objectSpawner = value.spawners.Find((ObjectSpawner s) => (long)((ulong)s.UniqueIndex) == rgd_FloatingItem.spawnerIndex);
				if (!(objectSpawner == null))
				{
					SpawnableFloatingObject spawnableFromIndex = objectSpawner.GetSpawnableFromIndex(rgd_FloatingItem.uniqueSpawnableIndex);
					if (spawnableFromIndex != null)
					{
						// Only a versionNumber of 0 also remaps the pool duplicate index, and only
						// for spawnables loaded from asset bundle scenes.
						if (game.versionNumber == 0U && spawnableFromIndex.typeToSpawn == ObjectSpawnType.AssetBundleScene)
						{
							OutdatedObjectFixer.ConvertLandmarkPoolIndexNumber(ref rgd_FloatingItem.poolDuplicateIndex, spawnableFromIndex.assetBundleKey);
						}
						PickupItem_Networked pickupItem_Networked = objectSpawner.SpawnItem(rgd_FloatingItem.Position.Value, rgd_FloatingItem.Rotation.Value, spawnableFromIndex, rgd_FloatingItem.floatingObjectIndex, NetworkUpdateManager.GetUniqueBehaviourIndex(), rgd_FloatingItem.poolDuplicateIndex);
						// A converted item spawned by a chunk spawner gets a new ChunkPoint built
						// from the spawned object; without one, the cleanup below would remove it
						// as unmatched.
						if (flag && pickupItem_Networked != null && value2 != null)
						{
							ObjectSpawner_Chunk objectSpawner_Chunk = objectSpawner as ObjectSpawner_Chunk;
							if (objectSpawner_Chunk != null)
							{
								ChunkPoint chunkPoint = new ChunkPoint();
								chunkPoint.spawner = (objectSpawner as ObjectSpawner_Chunk);
								chunkPoint.worldPosition = pickupItem_Networked.transform.position;
								chunkPoint.spawnableFloatingObject = spawnableFromIndex;
								chunkPoint.IsAddedByForce = false;
								chunkPoint.spawnedObject = pickupItem_Networked;
								chunkPoint.poolDuplicateIndex = pickupItem_Networked.poolDuplicateIndex;
								value2.AddChunkPoint(chunkPoint);
							}
						}
					}
				}
			}
		}
		if (game.world != null && value2 != null)
		{
			RGD_ChunkPoint[] rgdChunkPoints = game.world.rgdChunkPoints;
			if (rgdChunkPoints.ContainsItems())
			{
				foreach (RGD_ChunkPoint rgddata in rgdChunkPoints)
				{
					value2.AddRGDChunkPoint(rgddata);
				}
			}
			// Negative indexes are skipped, unknown ones find no spawner, and a spawner already
			// current is not added twice.
			if (game.world.chunkManagerSpawnerIndexes.ContainsItems())
			{
				foreach (int rgdSpawnerIndex in game.world.chunkManagerSpawnerIndexes)
				{
					if (rgdSpawnerIndex >= 0)
					{
						ObjectSpawner_Chunk objectSpawner_Chunk2 = value2.allChunkSpawners.Find((ObjectSpawner_Chunk s) => (long)((ulong)s.UniqueIndex) == rgdSpawnerIndex);
						if (!(objectSpawner_Chunk2 == null) && !value2.currentSpawners.Contains(objectSpawner_Chunk2))
						{
							value2.AddSpawnerToCurrentSpawners(objectSpawner_Chunk2);
						}
					}
				}
			}
			// For each chunk spawner with spawned objects, items that no chunk point of its
			// ChunkPointType references are removed. When the dictionary has no entry for that
			// type, the spawner is cleared completely. For example, three spawned items with
			// points referencing two of them leaves two. All of this runs only when the
			// ObjectSpawnerManager has spawners.
			if (value != null && value.spawners.ContainsItems<ObjectSpawner>() && value2 != null)
			{
				Dictionary<ChunkPointType, List<ChunkPoint>> allChunkPointsDictionary = value2.GetAllChunkPointsDictionary();
				for (int q = 0; q < value.spawners.Count; q++)
				{
					ObjectSpawner objectSpawner2 = value.spawners[q];
					if (!(objectSpawner2 == null) && objectSpawner2.spawnedObjects.ContainsItems<PickupItem_Networked>())
					{
						ObjectSpawner_Chunk objectSpawner_Chunk3 = objectSpawner2 as ObjectSpawner_Chunk;
						if (!(objectSpawner_Chunk3 == null))
						{
							List<PickupItem_Networked> list = new List<PickupItem_Networked>();
							if (allChunkPointsDictionary != null && allChunkPointsDictionary.ContainsKey(objectSpawner_Chunk3.ChunkPointType))
							{
								List<ChunkPoint> list2 = allChunkPointsDictionary[objectSpawner_Chunk3.ChunkPointType];
								if (list2 != null)
								{
									for (int num = 0; num < objectSpawner_Chunk3.spawnedObjects.Count; num++)
									{
										PickupItem_Networked pickupItem_Networked2 = objectSpawner_Chunk3.spawnedObjects[num];
										if (!(pickupItem_Networked2 == null))
										{
											bool flag2 = false;
											for (int n = 0; n < list2.Count; n++)
											{
												ChunkPoint chunkPoint = list2[n];
												if (chunkPoint != null && chunkPoint.spawnedObject != null && chunkPoint.spawnedObject == pickupItem_Networked2)
												{
													flag2 = true;
													break;
												}
											}
											if (!flag2)
											{
												list.AddUniqueOnly(pickupItem_Networked2);
											}
										}
									}
									if (list.ContainsItems<PickupItem_Networked>())
									{
										for (int num = 0; num < list.Count; num++)
										{
											PickupItem_Networked p = list[num];
											if (!(p == null))
											{
												Debug.Log("Removing landmark " + p.name + " because there was no matching Chunkpoint");
												objectSpawner_Chunk3.RemoveItem(list[num], false);
											}
										}
									}
								}
							}
							else
							{
								objectSpawner_Chunk3.ClearItems(false);
							}
						}
					}
				}
				// With no saved chunk points, fresh chunk data is generated after the cleanup.
				if (rgdChunkPoints == null || rgdChunkPoints.Length == 0)
				{
					value2.GenerateChunkDataStartOfGame();
				}
			}
		}
		if (game.landmarks != null && WorldManager.AllLandmarks != null)
		{
			for (int r = 0; r < WorldManager.AllLandmarks.Count; r++)
			{
				Landmark landmark = WorldManager.AllLandmarks[r];
				if (!(landmark == null))
				{
					// Landmarks are matched by uniqueLandmarkIndex; unmatched ones get new item
					// indexes through AssignItemIndexes.
					RGD_Landmark rgd_Landmark = game.landmarks.Find((RGD_Landmark l) => l.uniqueLandmarkIndex == (long)((ulong)landmark.uniqueLandmarkIndex));
					if (rgd_Landmark != null)
					{
						rgd_Landmark.RestoreLandmark(landmark, true);
					}
					else
					{
						landmark.AssignItemIndexes();
					}
				}
			}
		}
		BedManager bedManager = UnityEngine.Object.FindObjectOfType<BedManager>();
		Network_Host value3 = ComponentManager<Network_Host>.Value;
		NetworkIDManager value4 = ComponentManager<NetworkIDManager>.Value;
		Network_Player localPlayer = ComponentManager<Raft_Network>.Value.GetLocalPlayer();
		PickupObjectManager value5 = ComponentManager<PickupObjectManager>.Value;
		Buoyancy buoyancy = UnityEngine.Object.FindObjectOfType<Buoyancy>();
		Network_Host_Entities value6 = ComponentManager<Network_Host_Entities>.Value;
		ObjectManager value7 = ComponentManager<ObjectManager>.Value;
		TreasurePointManager value8 = ComponentManager<TreasurePointManager>.Value;
		ChatManager value9 = ComponentManager<ChatManager>.Value;
		QuestItemManager value10 = ComponentManager<QuestItemManager>.Value;
		// AI records are collected fresh for this load and applied later through
		// LoadRGDAINetworkBehaviours.
		value6.rgdAINetworkBehaviour.Clear();
		// Each flag marks that one singleton manager received its state from the save; the
		// registration block after the loop reads them.
		bool flag3 = false;
		bool flag4 = false;
		bool flag5 = false;
		bool flag6 = false;
		bool flag7 = false;
		bool flag8 = false;
		bool flag9 = false;
		bool flag10 = false;
		if (game.behaviours != null)
		{
			// OrderBy is stable, so records with equal SortingOrder keep their saved order, and
			// lower SortingOrder values restore first.
			game.behaviours = (from b in game.behaviours
			orderby b.SortingOrder
			select b).ToList<RGD>();
			using (List<RGD>.Enumerator enumerator = game.behaviours.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RGD rgd = enumerator.Current;
					switch (rgd.Type)
					{
					case RGDType.NetworkBehaviour_NetworkHost:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(value3);
						flag3 = true;
						break;
					case RGDType.NetworkBehaviour_BedManager:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(bedManager);
						flag4 = true;
						break;
					case RGDType.NetworkBehaviour_NetworkEntities:
						(rgd as RGD_NetworkBehaviour).RestoreIDBehaviour(value6);
						flag5 = true;
						break;
					case RGDType.NetworkBehaviour_ObjectSpawnerManager:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(value);
						flag6 = true;
						break;
					case RGDType.NetworkBehaviour_PickupObjectManager:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(value5);
						flag7 = true;
						break;
					case RGDType.NetworkBehaviour_ChatManager:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(value9);
						flag8 = true;
						break;
					case RGDType.NetworkBehaviour_NetworkIDManager:
						(rgd as RGD_NetworkBehaviour).RestoreBehaviour(value4);
						flag9 = true;
						break;
					case RGDType.NetworkBehaviour_QuestItemManager:
						(rgd as RGD_NetworkBehaviour).RestoreIDBehaviour(value10);
						flag10 = true;
						break;
					// These block types need only the block itself. The other block cases restore
					// extra component state only when RestoreBlock returns a block, and record
					// types with no case are skipped.
					case RGDType.Block:
					case RGDType.Block_CookingPot:
					case RGDType.Block_FuelTank:
					case RGDType.Block_ZiplineBase:
					case RGDType.Block_Foundation:
					case RGDType.Block_Firework:
					case RGDType.Block_Electric_Purifier:
					case RGDType.Block_EngineControls:
					case RGDType.Block_Fence:
					case RGDType.Block_Interactable:
					case RGDType.Block_TicTacToe:
					case RGDType.Block_ShortcutPlank:
					{
						RGD_Block rgd_Block = rgd as RGD_Block;
						if (rgd_Block != null)
						{
							this.RestoreBlock(localPlayer.BlockCreator, rgd_Block);
						}
						break;
					}
					case RGDType.Block_Door:
					{
						RGD_Door rgd_Door = rgd as RGD_Door;
						Block block = this.RestoreBlock(localPlayer.BlockCreator, rgd_Door);
						if (block != null)
						{
							rgd_Door.Restore(block.GetComponent<Door>());
						}
						break;
					}
					case RGDType.Block_Cropplot:
					{
						RGD_Cropplot rgd_Cropplot = rgd as RGD_Cropplot;
						Block block2 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Cropplot);
						if (block2 != null)
						{
							rgd_Cropplot.RestoreCropplot(block2.GetComponent<Cropplot>(), localPlayer.PlantManager);
						}
						break;
					}
					case RGDType.Block_CookingStand:
					{
						RGD_CookingStand rgd_CookingStand = rgd as RGD_CookingStand;
						Block block3 = this.RestoreBlock(localPlayer.BlockCreator, rgd_CookingStand);
						if (block3 != null)
						{
							rgd_CookingStand.RestoreStand(block3.GetComponent<Block_CookingStand>());
						}
						break;
					}
					case RGDType.Block_Storage:
					{
						RGD_Storage rgd_Storage = rgd as RGD_Storage;
						Block block4 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Storage);
						if (block4 != null)
						{
							rgd_Storage.RestoreInventory(block4.GetComponent<Storage_Small>().GetInventoryReference());
						}
						break;
					}
					case RGDType.Block_AnchorStationary:
					{
						RGD_AnchorStationary rgd_AnchorStationary = rgd as RGD_AnchorStationary;
						Block block5 = this.RestoreBlock(localPlayer.BlockCreator, rgd_AnchorStationary);
						if (block5 != null)
						{
							rgd_AnchorStationary.RestoreAnchor(block5.GetComponent<Anchor_Stationary>());
						}
						break;
					}
					case RGDType.Block_AnchorThrowable:
					{
						RGD_AnchorThrowable rgd_AnchorThrowable = rgd as RGD_AnchorThrowable;
						Block block6 = this.RestoreBlock(localPlayer.BlockCreator, rgd_AnchorThrowable);
						if (block6 != null)
						{
							rgd_AnchorThrowable.RestoreAnchorThrowable(block6, block6.GetComponent<Anchor_Throwable_Stand>());
						}
						break;
					}
					case RGDType.Block_ItemCollector:
					{
						RGD_ItemCollector rgd_ItemCollector = rgd as RGD_ItemCollector;
						Block block7 = this.RestoreBlock(localPlayer.BlockCreator, rgd_ItemCollector);
						if (block7 != null)
						{
							rgd_ItemCollector.RestoreItemCollector(block7.GetComponentInChildren<ItemCollector>());
						}
						break;
					}
					case RGDType.Block_Scarecrow:
					{
						RGD_Scarecrow rgd_Scarecrow = rgd as RGD_Scarecrow;
						Block block8 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Scarecrow);
						if (block8 != null)
						{
							rgd_Scarecrow.RestoreScarecrow(block8.GetComponent<Scarecrow>());
						}
						break;
					}
					case RGDType.Block_Brick:
					{
						RGD_Brick rgd_Brick = rgd as RGD_Brick;
						Block block9 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Brick);
						if (block9 != null)
						{
							rgd_Brick.RestoreBrick(block9 as Brick_Wet);
						}
						break;
					}
					case RGDType.Block_BirdsNest:
					{
						RGD_Birdsnest rgd_Birdsnest = rgd as RGD_Birdsnest;
						Block block10 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Birdsnest);
						if (block10 != null)
						{
							rgd_Birdsnest.RestoreBirdsNest(block10.GetComponent<BirdsNest>());
						}
						break;
					}
					case RGDType.Block_ResearchTable:
					{
						RGD_ResearchTable rgd_ResearchTable = rgd as RGD_ResearchTable;
						Block block11 = this.RestoreBlock(localPlayer.BlockCreator, rgd_ResearchTable);
						if (block11 != null)
						{
							rgd_ResearchTable.RestoreResearchTable(block11.GetComponent<ResearchTable>());
						}
						break;
					}
					case RGDType.Block_Sail:
					{
						RGD_Sail rgd_Sail = rgd as RGD_Sail;
						Block block12 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Sail);
						if (block12 != null)
						{
							rgd_Sail.RestoreSail(block12.GetComponent<Sail>());
						}
						break;
					}
					case RGDType.Block_Sharkbait:
					{
						RGD_Sharkbait rgd_Sharkbait = rgd as RGD_Sharkbait;
						Block block13 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Sharkbait);
						if (block13 != null)
						{
							rgd_Sharkbait.RestoreSharbait(block13.GetComponent<SharkBait>());
						}
						break;
					}
					case RGDType.Block_Reciever:
					{
						RGD_Reciever rgd_Reciever = rgd as RGD_Reciever;
						Block block14 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Reciever);
						if (block14 != null)
						{
							Reciever component = block14.GetComponent<Reciever>();
							if (component != null)
							{
								component.Restore(rgd_Reciever);
							}
						}
						break;
					}
					case RGDType.Block_BioFuelCreator:
					{
						RGD_Block_BiofuelExtractor rgd_Block_BiofuelExtractor = rgd as RGD_Block_BiofuelExtractor;
						Block block15 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_BiofuelExtractor);
						if (block15 != null)
						{
							Placeable_BiofuelExtractor component2 = block15.GetComponent<Placeable_BiofuelExtractor>();
							if (component2 != null)
							{
								component2.RestoreExtractor(rgd_Block_BiofuelExtractor.rgdBioFuelCreator);
							}
						}
						break;
					}
					case RGDType.Block_Recycler:
					{
						RGD_Block_Recycler rgd_Block_Recycler = rgd as RGD_Block_Recycler;
						Block block16 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_Recycler);
						if (block16 != null)
						{
							Placeable_RecyclerExtractor component3 = block16.GetComponent<Placeable_RecyclerExtractor>();
							if (component3 != null)
							{
								component3.RestoreExtractor(rgd_Block_Recycler.rgdRecycler);
							}
						}
						break;
					}
					case RGDType.Block_Sprinkler:
					{
						RGD_Block_Sprinkler rgd_Block_Sprinkler = rgd as RGD_Block_Sprinkler;
						Block block17 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_Sprinkler);
						if (block17 != null)
						{
							Sprinkler componentInChildren = block17.GetComponentInChildren<Sprinkler>();
							if (componentInChildren != null)
							{
								rgd_Block_Sprinkler.rgdSprinkler.RestoreSprinkler(componentInChildren);
							}
						}
						break;
					}
					case RGDType.Block_Radio:
					{
						RGD_Block_Radio rgd_Block_Radio = rgd as RGD_Block_Radio;
						Block block18 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_Radio);
						if (block18 != null)
						{
							RadioPlayer componentInChildren2 = block18.GetComponentInChildren<RadioPlayer>();
							if (componentInChildren2 != null)
							{
								componentInChildren2.RestoreRadio(rgd_Block_Radio.rgdRadio);
							}
						}
						break;
					}
					case RGDType.Block_SteeringWheel:
					{
						RGD_SteeringWheel rgd_SteeringWheel = rgd as RGD_SteeringWheel;
						Block block19 = this.RestoreBlock(localPlayer.BlockCreator, rgd_SteeringWheel);
						if (block19 != null)
						{
							SteeringWheel componentInChildren3 = block19.GetComponentInChildren<SteeringWheel>();
							if (componentInChildren3 != null)
							{
								componentInChildren3.RestoreWheel(rgd_SteeringWheel);
							}
						}
						break;
					}
					case RGDType.Block_Motor_Wheel:
					{
						RGD_MotorWheel rgd_MotorWheel = rgd as RGD_MotorWheel;
						Block block20 = this.RestoreBlock(localPlayer.BlockCreator, rgd_MotorWheel);
						if (block20 != null)
						{
							MotorWheel componentInChildren4 = block20.GetComponentInChildren<MotorWheel>();
							if (componentInChildren4 != null)
							{
								componentInChildren4.RestoreMotor(rgd_MotorWheel);
							}
						}
						break;
					}
					case RGDType.Block_BatteryCharger:
					{
						RGD_Block_BatteryCharger rgd_Block_BatteryCharger = rgd as RGD_Block_BatteryCharger;
						Block block21 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_BatteryCharger);
						if (block21 != null)
						{
							BatteryCharger componentInChildren5 = block21.GetComponentInChildren<BatteryCharger>();
							if (componentInChildren5 != null)
							{
								rgd_Block_BatteryCharger.rgdBatteryCharger.RestoreBatteryCharger(componentInChildren5);
							}
						}
						break;
					}
					case RGDType.Block_WindTurbine:
					{
						RGD_Block_WindTurbine rgd_Block_WindTurbine = rgd as RGD_Block_WindTurbine;
						Block block22 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_WindTurbine);
						if (block22 != null)
						{
							WindTurbine componentInChildren6 = block22.GetComponentInChildren<WindTurbine>();
							if (componentInChildren6 != null)
							{
								rgd_Block_WindTurbine.rgdWindTurbine.Restore(componentInChildren6);
							}
						}
						break;
					}
					case RGDType.Entity_Seagull:
					{
						RGD_Seagull rgd_Seagull = rgd as RGD_Seagull;
						// The seagull is recreated with its saved entity and object indexes and a
						// new behaviour index before its state is applied.
						Seagull seagull = value6.CreateSeagull(rgd_Seagull.Position.Value, rgd_Seagull.entityObjectIndex, rgd_Seagull.objectIndex, NetworkUpdateManager.GetUniqueBehaviourIndex());
						if (seagull != null)
						{
							rgd_Seagull.RestoreSeagull(seagull);
						}
						break;
					}
					case RGDType.ID_TextWriterObject:
					{
						RGD_TextWriterObject rgd_TextWriterObject = rgd as RGD_TextWriterObject;
						if (rgd_TextWriterObject != null)
						{
							// Text writers are restored 0.6 seconds later through a coroutine
							// instead of inside this loop.
							base.StartCoroutine(this.LoadTextWriterLate(rgd_TextWriterObject, 0.6f));
						}
						break;
					}
					case RGDType.AI_NetworkBehaviour:
					{
						RGD_AI_NetworkBehaviour rgd_AI_NetworkBehaviour = rgd as RGD_AI_NetworkBehaviour;
						if (rgd_AI_NetworkBehaviour != null)
						{
							// AI records are only gathered here; they take effect when
							// LoadRGDAINetworkBehaviours runs after the loop.
							value6.rgdAINetworkBehaviour.Add(rgd_AI_NetworkBehaviour);
						}
						break;
					}
					case RGDType.ID_TrophyHolder:
					{
						RGDTrophyHolder rgdtrophyHolder = rgd as RGDTrophyHolder;
						Block block23 = this.RestoreBlock(localPlayer.BlockCreator, rgdtrophyHolder);
						if (block23 != null)
						{
							TrophyHolder componentInChildren7 = block23.GetComponentInChildren<TrophyHolder>();
							if (componentInChildren7 != null)
							{
								rgdtrophyHolder.RestoreTrophyHolder(componentInChildren7);
							}
						}
						break;
					}
					case RGDType.ID_ChickenEggs:
					{
						RGD_Chicken_Eggs rgd_Chicken_Eggs = rgd as RGD_Chicken_Eggs;
						if (rgd_Chicken_Eggs != null && rgd_Chicken_Eggs.rgdEggs.ContainsItems())
						{
							foreach (RGD_Egg rgd_Egg in rgd_Chicken_Eggs.rgdEggs)
							{
								if (rgd_Egg != null)
								{
									// Each egg is laid at its saved raft-local position with its
									// saved object index.
									value7.Object_Chicken.LayEgg(rgd_Egg.localRaftPosition.Value, rgd_Egg.eggObjectIndex);
								}
							}
						}
						break;
					}
					case RGDType.Block_BeeHive:
					{
						RGD_Block_BeeHive rgd_Block_BeeHive = rgd as RGD_Block_BeeHive;
						Block block24 = this.RestoreBlock(localPlayer.BlockCreator, rgd_Block_BeeHive);
						if (rgd_Block_BeeHive != null && block24 != null)
						{
							BeeHive componentInChildren8 = block24.GetComponentInChildren<BeeHive>();
							if (componentInChildren8 != null)
							{
								rgd_Block_BeeHive.RestoreBeehive(componentInChildren8);
							}
						}
						break;
					}
					case RGDType.TreasurePoint_Landmark:
						(rgd as RGD_TreasurePoint_Landmark).CreateAndRestoreTreasurePoint(value8);
						break;
					case RGDType.TreasurePoint:
						Debug.Log("Normal treasure points do nothing on restore atm.");
						break;
					}
				}
				// Managers with no saved record are registered with new indexes. The two ID-based
				// managers take GetUniqueObjectIndex, which continues from the restored counter.
				// These registrations run only inside the behaviours block, so a save with a null
				// behaviours list skips them.
				if (!flag3 && value3 != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(value3);
					NetworkUpdateManager.AddBehaviour(value3);
				}
				if (!flag4 && bedManager != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(bedManager);
					NetworkUpdateManager.AddBehaviour(bedManager);
				}
				if (!flag5 && value6 != null)
				{
					value6.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
					NetworkIDManager.AddNetworkID(value6);
				}
				if (!flag6 && value != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(value);
					NetworkUpdateManager.AddBehaviour(value);
				}
				if (!flag7 && value5 != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(value5);
					NetworkUpdateManager.AddBehaviour(value5);
				}
				if (!flag8 && value9 != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(value9);
					NetworkUpdateManager.AddBehaviour(value9);
				}
				if (!flag9 && value4 != null)
				{
					NetworkUpdateManager.SetIndexForBehaviour(value4);
					NetworkUpdateManager.AddBehaviour(value4);
				}
				if (!flag10 && value10 != null)
				{
					value10.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
					NetworkIDManager.AddNetworkID(value10);
				}
				if (SaveAndLoad.LoadRGDAINetworkBehaviours != null)
				{
					SaveAndLoad.LoadRGDAINetworkBehaviours();
				}
			}
		}
		// Bounds and collision data are initialized only after all blocks have been created.
		RaftBounds value11 = ComponentManager<RaftBounds>.Value;
		if (value11 != null)
		{
			value11.Initialize();
		}
		RaftCollisionManager value12 = ComponentManager<RaftCollisionManager>.Value;
		if (value12 != null)
		{
			value12.Initialize();
		}
		Network_Host value13 = ComponentManager<Network_Host>.Value;
		if (game.world != null)
		{
			game.world.RestoreWorld(value13.skyController, value13.raft, value13.raftCollisionManager, value13.weatherManager);
		}
		if (game.researchTableWorld != null)
		{
			game.researchTableWorld.RestoreResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
		}
		if (game.noteBook != null)
		{
			game.noteBook.RestoreNoteBook(ComponentManager<NoteBook>.Value);
		}
		if (game.world != null && game.world.rgdRecieverFrequencies != null)
		{
			game.world.rgdRecieverFrequencies.RestoreFrequencies();
		}
		TradingPostUI value14 = ComponentManager<TradingPostUI>.Value;
		if (value14 != null)
		{
			value14.CurrentReputation = game.traderReputation;
		}
		// LoadComplete fires before the loading flag is cleared, so listeners still see
		// IsGameLoading as true.
		if (SaveAndLoad.LoadComplete != null)
		{
			SaveAndLoad.LoadComplete();
		}
		SaveAndLoad.IsGameLoading = false;
	}

	/// <summary>
	/// Invoked once by RestoreRGDGame after every behaviour record is processed, and reset to null
	/// on each scene load, so subscribers have to register again in each scene.
	/// </summary>
	public static Action LoadRGDAINetworkBehaviours;

	public static Action LoadComplete;

	/// <summary>
	/// Used as both the world folder name and the save file name. RestoreRGDGame sets it from the
	/// save, and SaveWorld forces it to "QuickStartGame" in quick-start sessions.
	/// </summary>
	public static string CurrentGameFileName;

	/// <summary>
	/// Key under which user records are stored and looked up; reset to Guid.Empty on each scene
	/// load.
	/// </summary>
	public static Guid WorldGuid;

	public static RGD_Game WorldToLoad;

	public static string AppPath;

	public static string WorldPath;

	public static string PlayerPath;

	public static string RGDUserPath;

	public static string BackupFolderPath;

	public static string BackupFolderName;

	/// <summary>
	/// True while RestoreRGDGame runs, and also cleared on scene load.
	/// </summary>
	public static bool IsGameLoading;

	/// <summary>
	/// Uses periods and a hyphen where the UI format has slashes and a colon, since those are path
	/// separators or not allowed in Windows folder names. H leaves hours unpadded.
	/// </summary>
	public const string dateTimeFormattingSaveFile = "yyyy.MM.dd-H.mm";

	public const string dateTimeFormattingUI = "yyyy/MM/dd H:mm";

	public const int saveBackupCount = 8;

	/// <summary>
	/// Suffix marking the newest save folder of a world; it is stripped before dates are parsed.
	/// </summary>
	public const string latestStringNameEnding = "-Latest";

	[HideInInspector]
	public UnityEngine.SceneManagement.Scene startScene;

	public GameObject unauthorizedExceptionWindow;

	private string[] invalidFileNameChars = new string[]
	{
		" ",
		".",
		"!",
		","
	};

	/// <summary>
	/// Shared counter behind GetUniqueObjectIndex. It is reset to 0 on scene load, set from
	/// biggestObjectIndex on restore and written back into each save.
	/// </summary>
	private static uint globalObjectIndex = 0U;

	/// <summary>
	/// Static so that it survives scene loads and lets Awake reject later instances.
	/// </summary>
	private static bool initialized = false;

	/// <summary>
	/// Assigned in SaveUser only while it is null.
	/// </summary>
	private static Network_Player localPlayer = null;

	/// <summary>
	/// Lazily loaded cache of RGD_Users.rgd, shared by the save, restore and lookup methods.
	/// </summary>
	private static RGD_Users rgd_users;

	[SerializeField]
	private float autoSaveTimeDelay = 600f;

	[SerializeField]
	private float autoSaveTimer;

	/// <summary>
	/// Source and target folder pair that MoveDirectory keeps on its stack while walking a tree.
	/// </summary>
	public class Folders
	{
		public string Source { get; private set; }

		public string Target { get; private set; }

		public Folders(string source, string target)
		{
			this.Source = source;
			this.Target = target;
		}
	}
}
