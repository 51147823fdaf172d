using System;
using System.IO;

/*
 * File access for saves and settings. A failure (no permission, full disk, locked file) does not
 * throw at the caller: it returns null and raises OnFileSystemError, which SaveAndLoad shows as a
 * window with the exception, a title and a help address.
 */
public static class FileManager
{
	public static event Action<Exception, string, string> OnFileSystemError;

	public static FileStream CreateFile(string path)
	{
		try
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			return File.Create(path);
		}
		catch (Exception e)
		{
			HandleSystemError(e);
			return null;
		}
	}

	public static FileStream OpenFile(string path, FileMode mode)
	{
		try
		{
			return File.Open(path, mode);
		}
		catch (Exception e)
		{
			HandleSystemError(e);
			return null;
		}
	}

	public static void HandleSystemError(Exception e)
	{
		Helper.LogBuild("FileManager: " + e.Message);
		string title = e is UnauthorizedAccessException ? "Unauthorized file access" : "File system error";
		OnFileSystemError?.Invoke(e, title, string.Empty);
	}
}
