// Loads the game's data (src/Resources, copied beside the program) into the assets its code reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

static class Assets
{
	static readonly string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

	static T Read<T>(string file) { return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, file)), json); }

	class LanguageData { public SystemLanguage language; public string[] keys, values; }
	class PackData
	{
		public string productIdentifier, backgroundName, packBackingName;
		public LevelSequence.IAP_STATE iapStateAndroid, iapStateIPhone;
		public bool areUndosLevelSpecific, isPackHard;
		public ObjectCacheTargets[] minCacheSettings, maxCacheSettings;
		public string[] boardData;
	}

	/// <summary>The settings asset that GameConfiguration loads as "GameSettings".</summary>
	public static GameSettingsAndroid Settings()
	{
		GameSettingsAndroid settings = Read<GameSettingsAndroid>("GameSettings.json");
		settings.name = "GameSettings";
		return settings;
	}

	/// <summary>Every language with a strings file (Language_NAME.json).</summary>
	public static Language[] Languages()
	{
		string[] files = Directory.GetFiles(dir, "Language_*.json");
		Array.Sort(files, StringComparer.Ordinal);
		return Array.ConvertAll(files, f => Language(Path.GetFileNameWithoutExtension(f).Substring("Language_".Length)));
	}

	public static Language Language(string name)
	{
		LanguageData data = Read<LanguageData>("Language_" + name + ".json");
		foreach (KeyValuePair<string, string> pack in renamed) {
			int i = Array.IndexOf(data.keys, "{" + pack.Value + "}");
			if (i < 0) continue;
			data.keys = data.keys.Append("{" + pack.Key + "}").ToArray();
			data.values = data.values.Append(data.values[i]).ToArray();
		}
		Language language = ScriptableObject.CreateInstance<Language>();
		language.name = name;
		language.language = data.language;
		language.keys = data.keys;
		language.values = data.values;
		return language;
	}

	/// <summary>A level: Flash level XML, as the game's FlashXMLLoader reads it.</summary>
	public static SavedBoardData Level(string path)
	{
		SavedBoardData level = ScriptableObject.CreateInstance<SavedBoardData>();
		level.name = Path.GetFileName(path);
		string text = File.ReadAllText(Path.Combine(dir, path + ".xml"));
		level.data = new FlashXMLLoader(text).BoardData;
		// The level asset's difficulty rating, which Flash XML lacks: the level element's difficulty attribute (a DifficultyRatingType).
		string difficulty;
		if (XMLReader.Read(text).children[0].attributes.TryGetValue("difficulty", out difficulty))
			level.data.DifficultyRating = Enum.Parse<BoardData.DifficultyRatingType>(difficulty);
		return level;
	}

	/// <summary>The menu's packs, in menu order (Packs/*.json by name, but the title's), each a LevelSequence prefab.</summary>
	public static LevelSequence[] Packs()
	{
		string[] names = Array.ConvertAll(Directory.GetFiles(Path.Combine(dir, "Packs"), "*.json"), f => Path.GetFileNameWithoutExtension(f));
		names = Array.FindAll(names, n => n != Title);
		Array.Sort(names, StringComparer.Ordinal);
		return Array.ConvertAll(names, Pack);
	}

	/// <summary>Packs given one of the code's own ids at run time (Rename): that id -> the pack file's id, whose name the languages lend it.</summary>
	static readonly Dictionary<string, string> renamed = new Dictionary<string, string>();

	public static void Rename(LevelSequence pack, string id)
	{
		renamed[id] = pack.productIdentifier;
		Device.AndroidDevice.CatalogueIds[id] = pack.productIdentifier;
		pack.productIdentifier = id;
	}

	/// <summary>The title screen's own sequence; its first level is the title board.</summary>
	public const string Title = "title";

	public static LevelSequence Pack(string name)
	{
		PackData data = Read<PackData>(Path.Combine("Packs", name + ".json"));
		LevelSequence seq = Make.Add<LevelSequence>(Make.Prefab(name));
		seq.productIdentifier = data.productIdentifier;
		seq.iapStateAndroid = data.iapStateAndroid;
		seq.iapStateIPhone = data.iapStateIPhone;
		seq.backgroundName = data.backgroundName;
		seq.packBackingName = data.packBackingName;
		seq.areUndosLevelSpecific = data.areUndosLevelSpecific;
		seq.isPackHard = data.isPackHard;
		seq.minCacheSettings = data.minCacheSettings ?? new ObjectCacheTargets[0];
		seq.maxCacheSettings = data.maxCacheSettings ?? new ObjectCacheTargets[0];
		seq.boardData = Array.ConvertAll(data.boardData, Level);
		return seq;
	}
}
