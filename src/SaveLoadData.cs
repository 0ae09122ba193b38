/*
 * Stores named string values in one Base64-encoded line in a per-platform file, with records
 * written as '#name$value'. The decoded contents are cached after the first read or write. Later
 * loads and saves then work on the cache, and each save rewrites the whole file.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;

public static class SaveLoadData{

	static string filename = "a0j5l0o5";
	static bool encrypt = true;

	/// <summary>
	/// Decoded file contents. Empty means nothing is cached, so an empty file is read again on each
	/// call.
	/// </summary>
	static string loadedString = string.Empty;

	#region User access
	//Loading 1 day of playtime
	public static string LoadSingleData(string DataName){
		string loadedData;
		if(loadedString == string.Empty){
			loadedData = readStringFromFile(filename);
			if(encrypt){
				loadedData = Decrypt(loadedData);
			}
			loadedString = loadedData;
		}
		else{
			loadedData = loadedString;
		}

		// Names and values must not contain '#' or '$', since those characters split records and
		// fields.
		string[] allData = loadedData.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (string data in allData) {
			string[] nameAndVal = data.Split(new char[] { '$' });
			if(nameAndVal[0] == DataName){
				return nameAndVal[1];
			}
		}
		// Null means no record with that name was found.
		return null;
	}

	//Writing 1 day of playtime
	public static void SaveSingleData(string DataName, string DataValue){
		string saveData;
		if(loadedString == string.Empty){
			saveData = readStringFromFile(filename);

			if(encrypt) {
				saveData = Decrypt(saveData);
			}
		}
		else{
			saveData = loadedString;
		}

		//Cogemos todos los datos menos el del día actual...
		string saveData2 = string.Empty;

		string[] allData = saveData.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (string data in allData) {
			string[] nameAndVal = data.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
			if(nameAndVal[0] != DataName){
				// Records with other names keep their order and the saved one goes last: saving
				// a=3 over '#a$1#b$2' gives '#b$2#a$3'.
				saveData2 += '#' + data;
			}
		}

		//Y guardamos el nuevo día con los datos que nos han metido
		saveData2 += '#' + DataName + '$' + DataValue;

		loadedString = saveData2;

		if(encrypt) {
			saveData2 = Encrypt(saveData2);
		}

		writeStringToFile (saveData2, filename);
	}

	//Cleaning all data
	public static void CleanAllData(){
		loadedString = string.Empty;
		writeStringToFile (string.Empty, filename);
	}
	#endregion

	#region Métodos de acceso en iOS. DO NOT COMMENT OUT.
	static void writeStringToFile(string str, string filename)
	{
		string realPath = pathForDocumentsFile(filename);

		FileStream file = new FileStream (realPath, FileMode.OpenOrCreate, FileAccess.Write);
		StreamWriter sw = new StreamWriter (file);
		sw.WriteLine (str);

		sw.Close ();
		file.Close();
	}

	static string readStringFromFile(string filename)
	{
		string realPath = pathForDocumentsFile(filename);

		if (File.Exists(realPath))
		{
			FileStream file = new FileStream (realPath, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader (file);
			string line = null;

			// Only the first line is read, matching the single line the writer stores.
			line = sr.ReadLine();

			sr.Close ();
			file.Close();
			return line;
		}
		else
		{
			return string.Empty;
		}
	}

	static string pathForDocumentsFile(string filename)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS it drops the last five characters and the final path segment of dataPath,
			// then uses a Documents folder there.
			string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine (Path.Combine (path, "Documents"), filename);
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
            //ANDROID BUILD
            //Esto solo funciona en Android, en IOS peta
			string path = Application.persistentDataPath;
			// Android uses the parent of persistentDataPath. The editor branch below uses the
			// parent of dataPath, which is the project folder.
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine (path, filename);
		}
		else
		{
            //EDITOR
			string uri = Application.dataPath;
			uri = uri.Substring(0, uri.LastIndexOf('/'));
			return Path.Combine (uri, filename);
		}
	}
	#endregion

    public static string Encrypt(this string _cadenaAencriptar)
    {
        string result = string.Empty;
        // Encoding.Unicode is UTF-16, so each character takes two bytes before Base64: 'a' becomes
        // 'YQA='.
        byte[] encryted = System.Text.Encoding.Unicode.GetBytes(_cadenaAencriptar);
        result = Convert.ToBase64String(encryted);
        return result;
    }

    public static string Decrypt(this string _cadenaAdesencriptar)
    {
        string result = string.Empty;
        byte[] decryted = Convert.FromBase64String(_cadenaAdesencriptar);
        result = System.Text.Encoding.Unicode.GetString(decryted);
        return result;
    }
}
