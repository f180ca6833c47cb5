using System.Linq;
using UnityEngine;

//the themedataholder is not accessed too much. Its public methods will be accessed only when the game is about to generate the backgrounds
public class ThemeDataHolder{
	private static readonly string EnvironmentFolderPath = "World/Backgrounds/Themes";
	private static ThemeData[] themeDatas;
	/// <summary>
	/// All themes are loaded once, on first use, and kept for the rest of the run.
	/// </summary>
	private static void checkAndInitialize(){
		if (themeDatas == null) {
			themeDatas = Resources.LoadAll<ThemeData>(EnvironmentFolderPath);
		}
	}

	public static ThemeData[] getThemeDatas(){
		checkAndInitialize ();
		return themeDatas;
	}
	public static ThemeData getThemeData(int i){
		checkAndInitialize ();
		// An index outside the loaded themes gives null instead of throwing.
		return (0 <= i && i < themeDatas.Length) ? themeDatas[i] : null;
	}
	public static ThemeData getThemeData(string name_){
		checkAndInitialize ();
		// Returns null when no theme has that name; if two share a name, the first one loaded
		// wins.
		return themeDatas.FirstOrDefault (x => x.name == name_);
	}

	public static ThemeData getThemeData(){ //return a random theme data
		checkAndInitialize ();
		return themeDatas.getRandomEntry();
	}

}
