/*
 * Keeps string settings in a dictionary, filled once from a text file of "key value" lines when
 * the lazily created singleton is first read. setSetting changes only memory; WriteSettingToFile
 * saves one key by rewriting the whole file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class Settings {
	private Dictionary<string, string> _settingsValues;

	private Settings() {
		_settingsValues = new Dictionary<string, string>();
		Load ();
	}

	private static Settings INSTANCE;
	private static readonly string SETTINGS_FILEPATH = "SettingsFile.txt";
	public static readonly string SEPARATOR = " ";

	public void Load() {
        if (File.Exists(SETTINGS_FILEPATH)) {
			string[] lines = File.ReadAllLines (SETTINGS_FILEPATH);
			foreach (string line in lines) {
				// The split is at the first separator, so "volume 0.8 high" gives key "volume" and
				// value "0.8 high".
				int index = line.IndexOf (SEPARATOR);
				string key = line.Substring (0, index);
				string value = line.Substring (index + SEPARATOR.Length);
				_settingsValues.Add (key, value);
			}
		}
	}

	public void WriteSettingToFile( string key, bool ensureOverwrite_ = true) {
		string[] lines = null;
		// The key must already be in memory, otherwise the indexer throws KeyNotFoundException.
		string line = key + SEPARATOR + _settingsValues [key];
		if (File.Exists (SETTINGS_FILEPATH)) {
			lines = File.ReadAllLines (SETTINGS_FILEPATH);
			bool replaced = false;
			for (int i = 0; i < lines.Length; i++) {
				// Only the first line starting with the key and separator is replaced; otherwise
				// the line is appended.
				if (lines [i].StartsWith (key + SEPARATOR)) {
					lines [i] = line;
					replaced = true;
					break;
				}
			}
			if (!replaced) {
				List<string> temp = lines.ToList ();
				temp.Add (line);
				lines = temp.ToArray ();
			}
		} else {
			lines = new string[]{ line };
		}
		File.WriteAllLines(SETTINGS_FILEPATH, lines);

	}

	public string getSetting(string key) {
		// Unknown keys give null rather than throwing.
		return _settingsValues.ContainsKey(key)? _settingsValues[key] : null;
	}

	public void setSetting(string key, string value) {
		if (_settingsValues.ContainsKey (key)) {
			_settingsValues [key] = value;
		} else {
			_settingsValues.Add (key, value);
		}
	}

	public static Settings Instance {
		get {
			if (INSTANCE == null) {
				INSTANCE = new Settings();
			}
			return INSTANCE;
		}
	}

}
