// Stand-in for Easy Save 2: reads the key=value lines of ES2.txt in the working folder,
// as the game's settings screen saves them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

public class ES2 {

	static string Find (string key) {
		return File.Exists ("ES2.txt") ? File.ReadLines ("ES2.txt").Where (line => line.StartsWith (key + "="))
			.Select (line => line.Substring (key.Length + 1)).LastOrDefault () : null;
	}

	public static bool Exists (string key) {
		return Find (key) != null;
	}

	public static T Load<T> (string key) {
		return (T)Convert.ChangeType (Find (key), typeof (T), CultureInfo.InvariantCulture);
	}
}
