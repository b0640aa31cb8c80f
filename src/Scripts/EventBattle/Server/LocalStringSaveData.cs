// The game's own one-string local save (battle resume data), a file under the persistent data folder.
using System.IO;
using System.Text;
using UnityEngine;

public class LocalStringSaveData
{
	public string resume_data = string.Empty;

	private string mFileName;
	private string mTag;

	public LocalStringSaveData(string fileName, string tag)
	{
		mFileName = fileName;
		mTag = tag;
	}

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, mFileName + "_" + mTag + ".txt"); }
	}

	public void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
		File.WriteAllText(FilePath, resume_data ?? string.Empty, Encoding.UTF8);
	}

	public void Load()
	{
		resume_data = File.Exists(FilePath) ? File.ReadAllText(FilePath, Encoding.UTF8) : string.Empty;
	}
}
