// Stand-in for the Unity engine (UnityEngine.ColorUtility): reads HTML colour strings.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		// The colour names the engine accepts, with their HTML values.
		private static readonly Dictionary<string, string> namedColors = new Dictionary<string, string>
		{
			{ "red", "ff0000" }, { "cyan", "00ffff" }, { "blue", "0000ff" }, { "darkblue", "0000a0" },
			{ "lightblue", "add8e6" }, { "purple", "800080" }, { "yellow", "ffff00" }, { "lime", "00ff00" },
			{ "fuchsia", "ff00ff" }, { "white", "ffffff" }, { "silver", "c0c0c0" }, { "grey", "808080" },
			{ "black", "000000" }, { "orange", "ffa500" }, { "brown", "a52a2a" }, { "maroon", "800000" },
			{ "green", "008000" }, { "olive", "808000" }, { "navy", "000080" }, { "teal", "008080" },
			{ "aqua", "00ffff" }, { "magenta", "ff00ff" }
		};

		/// <summary>
		/// Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" (alpha 1 when left out) or a colour name;
		/// false when the string is none of these.
		/// </summary>
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = default(Color);
			if (string.IsNullOrEmpty(htmlString)) return false;
			string hex;
			if (htmlString[0] == '#')
			{
				hex = htmlString.Substring(1);
			}
			else if (!namedColors.TryGetValue(htmlString.ToLowerInvariant(), out hex))
			{
				return false;
			}
			if (hex.Length == 3 || hex.Length == 4)
			{
				char[] wide = new char[hex.Length * 2];
				for (int i = 0; i < hex.Length; i++)
				{
					wide[i * 2] = hex[i];
					wide[i * 2 + 1] = hex[i];
				}
				hex = new string(wide);
			}
			if (hex.Length != 6 && hex.Length != 8) return false;
			byte[] channels = { 0, 0, 0, 255 };
			for (int i = 0; i < hex.Length / 2; i++)
			{
				if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out channels[i])) return false;
			}
			color = new Color32(channels[0], channels[1], channels[2], channels[3]);
			return true;
		}
	}
}
