// Stand-in for the Spine Unity runtime (spine-unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic, MeshGenerator.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class MeshGenerator { }

	/// <summary>A skeleton's data. Nothing is loaded from files: the host's placeholder assets fill the lists.</summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		[Serializable] public class BoneInfo { public string name, parent; public Vector2 position; }
		[Serializable] public class SlotInfo { public string name, attachment; public List<string> attachments = new List<string>(); }
		[Serializable] public class AnimationInfo { public string name; public float duration; }

		/// <summary>Skin names ("default" is always there too).</summary>
		public List<string> skins = new List<string>();
		/// <summary>Bones, parents before children; the first is the root. Position is local to the parent.</summary>
		public List<BoneInfo> bones = new List<BoneInfo>();
		/// <summary>Slots, on the root bone: set-up attachment (null: none), every attachment the slot can show.</summary>
		public List<SlotInfo> slots = new List<SlotInfo>();
		public List<AnimationInfo> animations = new List<AnimationInfo>();
		[NonSerialized] SkeletonData skeletonData;

		public SkeletonDataAsset AddSkins(params string[] names) { skins.AddRange(names); Clear(); return this; }
		public SkeletonDataAsset AddBone(string name, Vector2 position, string parent) { bones.Add(new BoneInfo { name = name, position = position, parent = parent }); Clear(); return this; }
		public SkeletonDataAsset AddSlot(string name, string setupAttachment, params string[] otherAttachments)
		{
			var slot = new SlotInfo { name = name, attachment = setupAttachment };
			if (setupAttachment != null) slot.attachments.Add(setupAttachment);
			slot.attachments.AddRange(otherAttachments);
			slots.Add(slot); Clear(); return this;
		}
		public SkeletonDataAsset AddAnimation(string name, float duration) { animations.Add(new AnimationInfo { name = name, duration = duration }); Clear(); return this; }

		/// <summary>Forgets the built data so the next GetSkeletonData rebuilds it from the lists.</summary>
		public void Clear() { skeletonData = null; }

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData != null) return skeletonData;
			var data = new SkeletonData();
			data.DefaultSkin = new Skin("default");
			data.Skins.Add(data.DefaultSkin);
			foreach (string s in skins) if (data.FindSkin(s) == null) data.Skins.Add(new Skin(s));
			if (bones.Count == 0) data.Bones.Add(new BoneData { Name = "root" });
			foreach (BoneInfo b in bones)
			{
				BoneData parent = b.parent == null ? null : data.FindBone(b.parent) ?? throw new Exception("Parent bone not found: " + b.parent);
				data.Bones.Add(new BoneData { Index = data.Bones.Count, Name = b.name, Parent = parent, X = b.position.x, Y = b.position.y });
			}
			foreach (SlotInfo s in slots)
			{
				BoneData bone = data.Bones[0];
				var slot = new SlotData { Index = data.Slots.Count, Name = s.name, BoneData = bone, AttachmentName = s.attachment };
				foreach (string a in s.attachments) if (!slot.Attachments.Exists(x => x.Name == a)) slot.Attachments.Add(new Attachment(a));
				if (s.attachment != null && !slot.Attachments.Exists(x => x.Name == s.attachment)) slot.Attachments.Add(new Attachment(s.attachment));
				data.Slots.Add(slot);
			}
			foreach (AnimationInfo a in animations) data.Animations.Add(new Animation(a.name, a.duration));
			return skeletonData = data;
		}
	}

	/// <summary>Holds the Skeleton built from the data asset (nothing is drawn). Unity requires a MeshRenderer and MeshFilter beside it.</summary>
	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

		public virtual void Awake() { Initialize(false); }

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			valid = false;
			skeleton = null;
			SkeletonData data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			valid = true;
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName) && !string.Equals(initialSkinName, "default", StringComparison.Ordinal))
				skeleton.SetSkin(initialSkinName);
		}
	}

	/// <summary>A SkeletonRenderer with an AnimationState that advances in Update while the component is enabled.</summary>
	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] public Spine.AnimationState state;
		[SerializeField] protected string _animationName;
		public bool loop;

		public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

		/// <summary>Setting it starts that animation on track 0 with <see cref="loop"/> (unless it is already playing with
		/// that loop); an empty name clears track 0, an unknown one is ignored, as in Spine.</summary>
		public string AnimationName
		{
			get
			{
				if (!valid) return _animationName;
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set
			{
				Initialize(false);
				if (!valid) { _animationName = value; return; }
				if (_animationName == value)
				{
					TrackEntry entry = state.GetCurrent(0);
					if (entry != null && entry.Loop == loop) return;
				}
				_animationName = value;
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
				else
				{
					Animation animation = skeletonDataAsset.GetSkeletonData(false).FindAnimation(value);
					if (animation != null) state.SetAnimation(0, animation, loop);
				}
			}
		}

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = null;
			if (!valid) return;
			state = new Spine.AnimationState(skeleton.Data);
			if (!string.IsNullOrEmpty(_animationName))
			{
				Animation animation = skeleton.Data.FindAnimation(_animationName);
				if (animation != null) state.SetAnimation(0, animation, loop);
			}
		}

		void Update() { Update(Time.deltaTime); }
		public void Update(float deltaTime)
		{
			if (!valid) return;
			state.Update(deltaTime);
		}
	}

	/// <summary>A skeleton shown on a UI canvas: a Graphic (so color and DOFade work) with its own AnimationState.</summary>
	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public string startingAnimation;
		[NonSerialized] protected Skeleton skeleton;
		[NonSerialized] protected Spine.AnimationState state;

		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }
		public bool IsValid => skeleton != null;

		protected virtual void Awake() { if (!IsValid) Initialize(false); }

		public void Initialize(bool overwrite)
		{
			if (IsValid && !overwrite) return;
			SkeletonData data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
			state = new Spine.AnimationState(data);
			if (!string.IsNullOrEmpty(startingAnimation))
			{
				Animation animation = data.FindAnimation(startingAnimation);
				if (animation != null) state.SetAnimation(0, animation, false);
			}
		}

		/// <summary>Drops the skeleton; the next access to Skeleton or AnimationState builds a fresh skeleton and state.</summary>
		public void Clear() { skeleton = null; }

		void Update() { Update(Time.deltaTime); }
		public void Update(float deltaTime)
		{
			if (!IsValid) return;
			state.Update(deltaTime);
		}
	}
}
