// Stand-in for Easy Save 2 (ES2), the plug-in the game saves with: a small working replacement that keeps each
// key's value as a line of ES2.txt under Application.persistentDataPath, so saves survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
	private static string FilePath => Path.Combine(Application.persistentDataPath, "ES2.txt");

	private static Dictionary<string, string> ReadAll()
	{
		if (!File.Exists(FilePath)) {
			return new Dictionary<string, string>();
		}
		return File.ReadAllLines(FilePath).Select(line => line.Split('\t', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
	}

	public static void Save<T>(T value, string key)
	{
		var all = ReadAll();
		all[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllLines(FilePath, all.Select(pair => pair.Key + "\t" + pair.Value));
	}

	public static T Load<T>(string key) => (T)Convert.ChangeType(ReadAll()[key], typeof(T), CultureInfo.InvariantCulture);

	public static bool Exists(string key) => ReadAll().ContainsKey(key);
}
