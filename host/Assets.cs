// The project's ScriptableObject assets, made once a run and shared by every scene that names them, as Unity's assets are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Animations.Spine;
using Localisation;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UserStats;
using UserStats.Configs;
using UserStats.Data;
using UserStats.Gold;
using static Host.Build;

namespace Host
{
	public static partial class Assets
	{
		/// <summary>Every asset by name, for the `menu` command.</summary>
		public static readonly Dictionary<string, ScriptableObject> All = new Dictionary<string, ScriptableObject>();
		/// <summary>
		/// Every object Once has made, keyed by the name it was asked for, whether or not it is a
		/// ScriptableObject; All gets only the ScriptableObjects among them.
		/// </summary>
		static readonly Dictionary<string, object> s_made = new Dictionary<string, object>();

		/// <summary>The asset made the first time it is asked for in this run.</summary>
		static T Once<T>(string name, Func<T> make) where T : class
		{
			// The name is the only key, so every property must pass its own distinct name or two
			// properties would hand back the same object.
			if (!s_made.TryGetValue(name, out object a))
			{
				// make may itself read other properties, as SoundMixerGroup reads Mixer, and those
				// inner calls store their own entries first; a make that asked for its own name
				// again would recurse without end.
				s_made[name] = a = make();
				// The Unity name is set to the key, so Named and the `menu` listing find the asset
				// by the same string the property used.
				if (a is ScriptableObject so) { so.name = name; All[name] = so; }
			}
			// If a name were ever stored with one type and read as another, this cast throws
			// InvalidCastException.
			return (T)a;
		}

		/// <summary>An asset by name, made now if no scene has asked for it yet.</summary>
		public static ScriptableObject Named(string name)
		{
			// All fills lazily, so a name no scene has asked for yet is missing. Reading every
			// public static ScriptableObject-typed property runs its Once and makes every such
			// asset at once. For example, Named("ScoreConfig") before any scene reads Score, which
			// also makes Credentials on the way. The static field AvatarSkins is not a property
			// and is skipped.
			if (!All.ContainsKey(name))
				foreach (var p in typeof(Assets).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
					if (typeof(ScriptableObject).IsAssignableFrom(p.PropertyType)) p.GetValue(null);
			// An unknown name still throws after the sweep, and the message lists every key that
			// does exist.
			return All.TryGetValue(name, out ScriptableObject a) ? a : throw new ArgumentException("no asset " + name + "; assets: " + string.Join(", ", All.Keys));
		}

		/// <summary>Forgets every asset: the next run of the game starts with fresh ones.</summary>
		public static void Reset() { s_made.Clear(); All.Clear(); }

		public static SettingsSystem Settings => Once("SettingsSystem", () => Asset<SettingsSystem>(""));
		public static GameSettingsSystem GameSettings => Once("GameSettingsSystem", () => Asset<GameSettingsSystem>(""));
		public static LobbySystemNotofier Lobby => Once("LobbySystemNotofier", () => Asset<LobbySystemNotofier>(""));

		// ---- sound ----
		public static AudioMixer Mixer => Once("Mixer", () => new AudioMixer { name = "Mixer" });
		/// <summary>
		/// Both groups point at the one shared Mixer, which Once makes first if no scene has asked
		/// for it.
		/// </summary>
		public static AudioMixerGroup SoundMixerGroup => Once("SoundGroup", () => new AudioMixerGroup { name = "Sound", audioMixer = Mixer });
		public static AudioMixerGroup MusicMixerGroup => Once("MusicGroup", () => new AudioMixerGroup { name = "Music", audioMixer = Mixer });
		/// <summary>
		/// Without a length argument a clip gets 1.
		/// </summary>
		static AudioClip Clip(string name, float length = 1f) => AudioClip.Create(name, length);

		/// <summary>
		/// One Sound per SoundType value. Names starting "Backgound" get length 60, the Music group
		/// and looping; every other type gets length 1, the Sound group and no loop. For example,
		/// ButtonClickMain becomes a one-long, non-looping Sound-group clip. Character sounds come
		/// one per avatar skin, and unit sounds one per id 1 to 4.
		/// </summary>
		public static SoundConfig Sound => Once("SoundConfig", () => Asset<SoundConfig>("",
			("Sound", SoundMixerGroup), ("Music", MusicMixerGroup),
			("Sounds", Enum.GetValues(typeof(SoundType)).Cast<SoundType>().Select(t => new Sound
			{
				name = t.ToString(), SoundType = t, Clip = Clip(t.ToString(), t.ToString().StartsWith("Backgound") ? 60f : 1f),
				Group = t.ToString().StartsWith("Backgound") ? SoundGroup.Music : SoundGroup.Sound, IsLoop = t.ToString().StartsWith("Backgound")
			}).ToList()),
			("CharacterSoundses", new CharacterSounds { Characters = AvatarSkins.Select(s => new CharacterSoundState { name = s, Happy = Clip(s + " happy"), Idle = Clip(s + " idle") }).ToList() }),
			("UnitSoundses", new UnitSounds { Characters = Enumerable.Range(1, 4).Select(i => new UnitSoundState { name = i.ToString(), Idle = Clip(i + " idle"), Miss = Clip(i + " miss"), Hit = Clip(i + " hit"), Dead = Clip(i + " dead") }).ToList() })));

		// ---- spine characters: eyes and bodies, one a ship size; the eyes are also the avatars ----
		public static readonly string[] AvatarSkins = { "pancake", "cookie", "donut", "cake" };

		/// <summary>
		/// The animation names added here must match the state names Part gives, or the body parts
		/// would ask for animations the data does not have.
		/// </summary>
		public static SkeletonDataAsset EyesData => Once("EyesData", () =>
			Asset<SkeletonDataAsset>("").AddSkins(AvatarSkins).AddBone("eyes", Vector2.zero, null)
				.AddAnimation("idle", 2f).AddAnimation("hit", 1f).AddAnimation("miss", 1f).AddAnimation("out", 1f));

		/// <summary>
		/// Body skins are the avatar skins plus " body", for example "cake body". The "cells" slot
		/// has one attachment per ship layout, in both orientations above one cell.
		/// </summary>
		public static SkeletonDataAsset BodyData => Once("BodyData", () =>
			Asset<SkeletonDataAsset>("").AddSkins(AvatarSkins.Select(s => s + " body").ToArray()).AddBone("CANDY", new Vector2(0f, 0.2f), null)
				.AddSlot("cells", null, "one", "two h", "two v", "three h", "three v", "four h", "four v")
				.AddAnimation("idle", 2f).AddAnimation("hit", 1f).AddAnimation("miss", 1f).AddAnimation("out", 1f));

		static SpineAnimationBodyPart Part(SkeletonDataAsset data, string skin) => new SpineAnimationBodyPart
		{
			AssetData = data, AnimationSkinName = skin,
			States = new SpineAnimationStateNames { Idle = "idle", Hit = "hit", Miss = "miss", Out = "out" }
		};

		/// <summary>
		/// Settings come one per skin, in AvatarSkins order, with numOfCells = index + 1: pancake
		/// 1, cookie 2, donut 3, cake 4. Reading this also makes EyesData and BodyData if they are
		/// not made yet.
		/// </summary>
		public static SpineAnimationConfig AnimationConfig => Once("SpineAnimationConfig", () => Asset<SpineAnimationConfig>("",
			("SpineAnimationSettings", AvatarSkins.Select((s, i) => new SpineAnimationSettings
			{
				name = s, numOfCells = i + 1, Eyes = Part(EyesData, s), Body = Part(BodyData, s + " body")
			}).ToList())));

		// ---- localisation: texts by id from the host's data file ----
		public static LocalisationConfig Localisation => Once("LocalisationConfig", () =>
		{
			// The file is read from beside the host's executable; a missing file throws here, and
			// an empty one throws at lines[0].
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "texts.csv"));
			// The first two columns are the id and the text type, and every column after them
			// names a language. A header of five cells therefore yields three languages.
			string[] header = lines[0].Split(';');
			var languages = header.Skip(2).Select(n => new LocalisationLanguage(n) { ButtonFont = new Font { name = n + " buttons" }, TextFont = new Font { name = n + " text" } }).ToList();
			// Blank rows are skipped; every other row must have an id, a TextFontType name and one
			// cell per language.
			foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
			{
				// The split is on ';' alone, so a text cannot itself contain ';' without shifting
				// the cells after it.
				string[] cells = line.Split(';');
				// Each language gets its own text object for the row, sharing Id and TextType,
				// with its text taken from column i + 2.
				for (int i = 0; i < languages.Count; i++)
					languages[i].Texts.Add(new LocatisationText
					{
						name = cells[0], Id = cells[0], TextType = (TextFontType)Enum.Parse(typeof(TextFontType), cells[1]),
						Text = cells[i + 2]
					});
			}
			var config = Asset<LocalisationConfig>("", ("Languages", languages));
			// The header must name a language "english" for this starting choice to match one of
			// the columns.
			config.SetLanguage("english");
			return config;
		});

		// ---- player stats and the spreadsheet configs ----
		public static GoogleCredentials Credentials => Once("GoogleCredentials", () => Asset<GoogleCredentials>("", ("SpreadSheet", "BattleshipConfig"),
			("_ClientId", "battleship-client"), ("_ClientSecret", "battleship-secret"), ("_AccessCode", ""), ("_AccessToken", ""), ("_RefreshToken", "")));
		/// <summary>
		/// The spreadsheet and every config below share the one Credentials asset.
		/// </summary>
		public static GoogleSpreadSheet SpreadSheet => Once("GoogleSpreadSheet", () => Asset<GoogleSpreadSheet>("", ("_credentials", Credentials), ("SpreadSheetName", "BattleshipConfig")));
		/// <summary>
		/// Score values: HIT 10, then KILL_1 to KILL_4 as 20, 30, 40 and 50.
		/// </summary>
		public static ScoreConfig Score => Once("ScoreConfig", () => Asset<ScoreConfig>("", ("Spreadsheet", Credentials), ("_scoreData", new List<ScoreData>
		{
			new ScoreData { Id = "HIT", Value = 10 }, new ScoreData { Id = "KILL_1", Value = 20 }, new ScoreData { Id = "KILL_2", Value = 30 },
			new ScoreData { Id = "KILL_3", Value = 40 }, new ScoreData { Id = "KILL_4", Value = 50 }
		})));
		public static GoldConfig Gold => Once("GoldConfig", () => Asset<GoldConfig>("", ("Spreadsheet", Credentials),
			("_stats", new List<GoldStat> { new GoldStat(10, 100), new GoldStat(20, 300), new GoldStat(50, 1000) })));
		public static WinLoseInRow InRow => Once("WinLoseInRow", () => Asset<WinLoseInRow>("", ("Spreadsheet", Credentials),
			("_stats", new List<Row> { new Row(50, 2), new Row(100, 3), new Row(200, 5) })));
		/// <summary>
		/// Both stats assets are made once and shared by every scene that names them: the first
		/// scene, each StatsContext and the debug stats scene.
		/// </summary>
		public static UserStatsDataSteam StatsSteam => Once("UserStatsDataSteam", () => Asset<UserStatsDataSteam>(""));
		public static UserStatsDataMobile StatsMobile => Once("UserStatsDataMobile", () => Asset<UserStatsDataMobile>(""));
	}
}
