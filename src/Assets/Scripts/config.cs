/*
 * A static constructor fills the fields once, on first access to config, from the JSON in the
 * Resources text asset named config. SongShen must be a JSON boolean, and TextureFormatMode must
 * be a TextureFormat name. A missing or empty asset logs an error and leaves the defaults: null
 * strings, false and the zero format.
 */
using System;
using System.Text.Json;
using UnityEngine;

public static class config
{
	public static string defaultIP;
	public static string serverkey;
	public static string APP_Path;
	public static string AF_PATH;
	public static string ASSERT_PATH;
	public static string ICON_PATH;
	public static string INTER_ASSET_PATH;
	public static string PlatAsset;
	public static bool SongShen;
	public static TextureFormat TextureFormatMode;

	static config()
	{
		TextAsset asset = Resources.Load<TextAsset>("config");
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			Debug.LogError("config: settings file config.json not found");
			return;
		}
		using (JsonDocument doc = JsonDocument.Parse(asset.text))
		{
			JsonElement root = doc.RootElement;
			defaultIP = GetString(root, "defaultIP");
			serverkey = GetString(root, "serverkey");
			APP_Path = GetString(root, "APP_Path");
			AF_PATH = GetString(root, "AF_PATH");
			ASSERT_PATH = GetString(root, "ASSERT_PATH");
			ICON_PATH = GetString(root, "ICON_PATH");
			INTER_ASSET_PATH = GetString(root, "INTER_ASSET_PATH");
			PlatAsset = GetString(root, "PlatAsset");
			JsonElement value;
			if (root.TryGetProperty("SongShen", out value))
			{
				SongShen = value.GetBoolean();
			}
			string format = GetString(root, "TextureFormatMode");
			if (!string.IsNullOrEmpty(format))
			{
				// An unknown name throws here, and a throw inside a static constructor makes every
				// later access to config throw TypeInitializationException.
				TextureFormatMode = (TextureFormat)Enum.Parse(typeof(TextureFormat), format);
			}
		}
	}

	/// <summary>
	/// A missing key gives an empty string. A JSON null gives null, and a non-string value throws.
	/// </summary>
	private static string GetString(JsonElement root, string key)
	{
		JsonElement value;
		if (root.TryGetProperty(key, out value))
		{
			return value.GetString();
		}
		return string.Empty;
	}
}
