// The Game scene's own assets: the two sides' notifiers, the four board systems, the ship pack with its
// ship box prefab, the cell, shot and effect prefabs, the skin and hit-effect configs.
using System;
using System.Collections.Generic;
using System.Linq;
using Animations.Spine;
using com.Common;
using Skin.Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;
using SkinEntry = Skin.Spine.Skin;

namespace Host
{
	public static partial class Assets
	{
		public static BattleSystemNotofier PlayerBattle => Once("PlayerBattleSystem", () => Asset<BattleSystemNotofier>(""));
		public static BattleSystemNotofier EnemyBattle => Once("EnemyBattleSystem", () => Asset<BattleSystemNotofier>(""));
		public static BoardSystem PlayerBoard => Once("PlayerBoardSystem", () => Asset<BoardSystem>(""));
		public static BoardSystem TargetBoard => Once("TargetBoardSystem", () => Asset<BoardSystem>(""));
		public static BoardSystem BotBoard => Once("BotBoardSystem", () => Asset<BoardSystem>(""));
		public static BoardSystem BotTargetBoard => Once("BotTargetBoardSystem", () => Asset<BoardSystem>(""));

		public static ShipPack ShipPack => Once("ShipPack", () => Asset<ShipPack>("",
			("ConfitieEffect", Effect("Confetti")), ("ConfitieOnHit", Effect("ConfettiOnHit"))));

		/// <summary>The player's ship-place notifier; making it puts the ship box (whose ships name it) into the pack.</summary>
		public static ShipPlaceSystemNotofier PlayerShips => Once("PlayerShipPlaceSystem", () =>
		{
			var notifier = Asset<ShipPlaceSystemNotofier>("", ("m_ShipPack", ShipPack));
			ShipPack.m_ShipBox = ShipBox(notifier);
			return notifier;
		});
		public static ShipPlaceSystemNotofier BotShips => Once("BotShipPlaceSystem", () => Asset<ShipPlaceSystemNotofier>("", ("m_ShipPack", PlayerShips.m_ShipPack)));

		static RandomSprite Sprites(string name) => Asset<RandomSprite>("", ("spriteMaterial", new Material((Shader)null) { name = name }),
			("randomSprites", Enumerable.Range(1, 3).Select(i => new RandSprite { sprite = Sprite(name + " " + i), randomPower = 1f }).ToArray()));
		public static RandomSprite CellSprites => Once("CellSprites", () => Sprites("cell"));
		public static RandomSprite CrackSprites => Once("CrackSprites", () => Sprites("crack"));

		static GameObject Prefab(string name, Action<GameObject> fill) => Engine.BuildAsset(() => { GameObject go = Go(name); fill(go); return go; });
		static GameObject Effect(string name) => Prefab(name, go => go.Add<SpriteRenderer>(("sprite", Sprite(name))));

		/// <summary>A board cell: layer 8 (the layer the placer's and the shooter's raycasts test), a crack shown on misses.</summary>
		static GameObject CellPrefab(string name, string tag) => Prefab(name, go =>
		{
			go.tag = tag;
			go.layer = 8;
			go.Add<SpriteRenderer>();
			go.Add<BoxCollider>(("size", new Vector3(1f, 1f, 0.2f)));
			go.Add<SpriteAnimation>(("Sprites", CellSprites.randomSprites.Select(s => s.sprite).ToArray()), ("RandomSprites", new Sprite[0]));
			GameObject crack = Go("Crack", go.transform, false).At(0f, 0f, -0.1f);
			crack.Add<SpriteRenderer>();
			go.Add<CellKeeper>(("Crack", crack), ("_randomSprites", CellSprites), ("_randomSpritesForCrack", CrackSprites), ("Pack", ShipPack));
		});
		public static GameObject Cell => Once("CellPrefab", () => CellPrefab("Cell", "Untagged"));
		public static GameObject TargetCell => Once("TargetCellPrefab", () => CellPrefab("TargetCell", "TargetCell"));

		// ---- the ship box: ten ships, ShipType = number of cells; the four-cell ship last (the tutorial's ship, index 9) ----
		static readonly int[] s_fleet = { 1, 1, 1, 1, 2, 2, 2, 3, 3, 4 };

		static GameObject ShipBox(ShipPlaceSystemNotofier notifier) => Prefab("ShipBox", box =>
		{
			GameObject tray = Go("BoardSprite", box.transform).At(0f, 4.5f, 0.5f);
			tray.Add<SpriteRenderer>(("sprite", Sprite("ship tray")));
			tray.Add<BoxCollider>(("size", new Vector3(11f, 10f, 0.1f)));
			for (int i = 0; i < s_fleet.Length; i++)
			{
				int n = s_fleet[i], same = s_fleet.Count(f => f == n);
				string name = "Ship" + n + (same > 1 ? ((char)('a' + s_fleet.Take(i).Count(f => f == n))).ToString() : "");
				// two rows left of the player's board, ships standing (variant 0); the keeper sits at the ship's start cell
				GameObject go = Go(name, box.transform).At(-4f + 2f * (i % 5), (i < 5 ? 1 : 6) + (n - 1) / 2, -1f);
				Ship[] variants = { ShipVariant(go, n, true), ShipVariant(go, n, false) };
				ShipKeeper keeper = go.Add<ShipKeeper>(("ShipType", n), ("m_shipVariants", variants), ("m_shipNotifier", notifier), ("Pack", ShipPack));
				foreach (Ship s in variants) s.shipKeeper = keeper;
			}
		});

		/// <summary>One variant: 0 vertical (a column of n), 1 horizontal (n columns of one); the start cell is the
		/// (n-1)/2-th, so the collider and the graphics are shifted by what is left to the middle.</summary>
		static Ship ShipVariant(GameObject keeper, int n, bool vertical)
		{
			int c = (n - 1) / 2;
			float mid = (n - 1) / 2f - c;
			Vector3 centre = vertical ? new Vector3(0f, mid, 0f) : new Vector3(mid, 0f, 0f);
			GameObject go = Go(vertical ? "Vertical" : "Horizontal", keeper.transform, vertical);
			go.Add<MeshRenderer>();
			go.Add<CapsuleCollider>(("center", centre), ("radius", 0.45f), ("height", n - 0.1f), ("direction", vertical ? 1 : 0));
			Column[] field = vertical ? new[] { new Column { columnData = Enumerable.Repeat(1, n).ToArray() } }
				: Enumerable.Range(0, n).Select(_ => new Column { columnData = new[] { 1 } }).ToArray();
			Ship ship = go.Add<Ship>(("m_shipField", field), ("m_centralCell", vertical ? new IntVector2(0, c) : new IntVector2(c, 0)));

			GameObject graphics = Go("Graphics", go.transform).At(centre.x, centre.y, -0.2f);
			SkeletonAnimation body = Skeleton("Body", graphics.transform, BodyData), eyes = Skeleton("Eyes", graphics.transform, EyesData);
			graphics.Add<ShipGraphicsContainter>(("AnimationConfig", AnimationConfig), ("SkinConfig", SkinConfig), ("IdSkin", n - 1),
				("SkeletonAnimationEyes", eyes), ("SkeletonAnimationBody", body));
			graphics.Add<SpineAnimationController>();
			graphics.Add<SpineSkinController>();
			return ship;
		}

		/// <summary>A spine skeleton in the world, with the MeshRenderer and MeshFilter Unity requires beside it.</summary>
		public static SkeletonAnimation Skeleton(string name, Transform parent, SkeletonDataAsset data)
		{
			GameObject go = Go(name, parent);
			go.Add<MeshRenderer>();
			go.Add<MeshFilter>();
			return go.Add<SkeletonAnimation>(("skeletonDataAsset", data));
		}

		// ---- ship skins: the body attachment a size and orientation sews into slot "cells", with its servelet ----
		public static GameObject Servelet => Once("ServeletPrefab", () => Effect("Servelet"));
		static CellName Sewn(string attachment) => new CellName { AttachementName = attachment, SlotName = "cells", Serveletes = new List<GameObject> { Servelet } };
		static OrientationNames Oriented(string o) => new OrientationNames { TwoCells = Sewn("two " + o), ThreeCells = Sewn("three " + o), FourCells = Sewn("four " + o) };
		public static SpineSkinConfig SkinConfig => Once("SpineSkinConfig", () => Asset<SpineSkinConfig>("", ("Skins", AvatarSkins.Select(s => new SkinEntry
		{
			name = s, Eye = new Eyes { AssetData = EyesData, SpineNameID = s },
			Body = new SpineBody { AssetData = BodyData, OneCell = Sewn("one"), Horizontal = Oriented("h"), Verticale = Oriented("v") }
		}).ToList())));

		// ---- shots: a spinning mesh that lands as a sprite, and the splash a miss leaves ----
		static MeshAnimation Shot(string name) => Engine.BuildAsset(() =>
		{
			GameObject go = Go(name + " shot"), parent = Go("Parent", go.transform), mesh = Go("Mesh", parent.transform);
			SpriteRenderer simple = Go("Simple", parent.transform).Add<SpriteRenderer>(("sprite", Sprite(name)));
			SpriteRenderer creme = Go("WithCreme", parent.transform).Add<SpriteRenderer>(("sprite", Sprite(name + " creme")), ("enabled", false));
			return go.Add<MeshAnimation>(("ChildMesh", mesh.transform), ("Parent", parent.transform), ("Simple", simple),
				("SimpleWithCreme", creme), ("MeshRenderer", mesh.Add<MeshRenderer>()));
		});
		public static HitEffectConfig HitEffects => Once("HitEffectConfig", () => Asset<HitEffectConfig>("", ("Effects",
			new[] { "cream", "jam" }.Select(n => new HitEffectConfig.Effect { Name = n, MeshAnimation = Shot(n), Particle = Effect(n + " splash") }).ToList())));

		/// <summary>The "+points" text that rises from a shot cell.</summary>
		public static BoardAnimationText PointsText => Once("PointsTextPrefab", () => Engine.BuildAsset(() =>
		{
			GameObject go = Ui("PointsText", null);
			return go.Add<BoardAnimationText>(("Text", go.Add<Text>()));
		}));
	}
}
