// Stand-in for the Spine runtime core (spine-csharp): skeleton data, Skeleton, Bone, Slot, Skin, Animation, AnimationState, TrackEntry, AtlasPage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class AtlasPage { }

	public class Attachment
	{
		public string Name { get; }
		public Attachment(string name) { Name = name; }
	}

	public class Skin
	{
		public string Name { get; }
		public Skin(string name) { Name = name; }
	}

	public class Animation
	{
		public string Name { get; }
		public float Duration { get; set; }
		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class BoneData
	{
		public int Index { get; internal set; }
		public string Name { get; internal set; }
		public BoneData Parent { get; internal set; }
		public float X { get; internal set; }
		public float Y { get; internal set; }
	}

	public class SlotData
	{
		public int Index { get; internal set; }
		public string Name { get; internal set; }
		public BoneData BoneData { get; internal set; }
		/// <summary>The attachment shown in the set-up pose (null: none).</summary>
		public string AttachmentName { get; internal set; }
		/// <summary>Every attachment this slot can show (stand-in: shared by all skins).</summary>
		public List<Attachment> Attachments { get; } = new List<Attachment>();
	}

	public class SkeletonData
	{
		public List<BoneData> Bones { get; } = new List<BoneData>();
		public List<SlotData> Slots { get; } = new List<SlotData>();
		public List<Skin> Skins { get; } = new List<Skin>();
		public Skin DefaultSkin { get; set; }
		public List<Animation> Animations { get; } = new List<Animation>();

		/// <summary>
		/// These finds test the name for null only inside the search predicate, so on an empty list
		/// a null name gives null instead of throwing; spine-csharp checks the argument first and
		/// always throws.
		/// </summary>
		public BoneData FindBone(string name) => Bones.Find(b => b.Name == Check(name, "boneName"));
		public SlotData FindSlot(string name) => Slots.Find(s => s.Name == Check(name, "slotName"));
		public Skin FindSkin(string name) => Skins.Find(s => s.Name == Check(name, "skinName"));
		public Animation FindAnimation(string name) => Animations.Find(a => a.Name == Check(name, "animationName"));
		static string Check(string name, string param) => name ?? throw new ArgumentNullException(param, param + " cannot be null.");
	}

	public class Bone
	{
		public BoneData Data { get; }
		public Skeleton Skeleton { get; }
		public Bone Parent { get; }
		/// <summary>Local position, relative to the parent bone (no rotation or scale in this stand-in).</summary>
		public float X { get; set; }
		public float Y { get; set; }
		public float WorldX => (Parent == null ? 0f : Parent.WorldX) + X;
		public float WorldY => (Parent == null ? 0f : Parent.WorldY) + Y;

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			Data = data; Skeleton = skeleton; Parent = parent;
			SetToSetupPose();
		}
		public void SetToSetupPose() { X = Data.X; Y = Data.Y; }
		/// <summary>The bone's position in the world, seen through the skeleton's GameObject transform.</summary>
		public Vector3 GetWorldPosition(Transform spineGameObjectTransform) => spineGameObjectTransform.TransformPoint(new Vector3(WorldX, WorldY));
	}

	public class Slot
	{
		public SlotData Data { get; }
		public Bone Bone { get; }
		public Skeleton Skeleton => Bone.Skeleton;
		public Attachment Attachment { get; set; }
		public Slot(SlotData data, Bone bone) { Data = data; Bone = bone; }
		public void SetToSetupPose() { Attachment = Data.AttachmentName == null ? null : Skeleton.GetAttachment(Data.Index, Data.AttachmentName); }
	}

	public class Skeleton
	{
		public SkeletonData Data { get; }
		public List<Bone> Bones { get; } = new List<Bone>();
		public List<Slot> Slots { get; } = new List<Slot>();
		public Skin Skin { get; set; }

		public Skeleton(SkeletonData data)
		{
			Data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null.");
			foreach (BoneData b in data.Bones) Bones.Add(new Bone(b, this, b.Parent == null ? null : Bones[b.Parent.Index]));
			foreach (SlotData s in data.Slots) Slots.Add(new Slot(s, Bones[s.BoneData.Index]));
			SetSlotsToSetupPose();
		}

		public Bone FindBone(string boneName) { BoneData d = Data.FindBone(boneName); return d == null ? null : Bones[d.Index]; }
		public Slot FindSlot(string slotName) { SlotData d = Data.FindSlot(slotName); return d == null ? null : Slots[d.Index]; }

		public void SetSkin(string skinName)
		{
			Skin skin = Data.FindSkin(skinName);
			if (skin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
			SetSkin(skin);
		}
		/// <summary>
		/// Only the field changes here; spine-csharp's SetSkin also updates the slots' attachments
		/// from the new skin.
		/// </summary>
		public void SetSkin(Skin newSkin) { Skin = newSkin; }

		/// <summary>Looks the attachment up for the slot (in this stand-in every skin shares the slot's attachments).</summary>
		public Attachment GetAttachment(int slotIndex, string attachmentName) => Data.Slots[slotIndex].Attachments.Find(a => a.Name == attachmentName);

		public void SetAttachment(string slotName, string attachmentName)
		{
			if (slotName == null) throw new ArgumentNullException(nameof(slotName), "slotName cannot be null.");
			Slot slot = FindSlot(slotName) ?? throw new Exception("Slot not found: " + slotName);
			Attachment attachment = null;
			if (attachmentName != null)
				attachment = GetAttachment(slot.Data.Index, attachmentName) ?? throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
			slot.Attachment = attachment;
		}

		public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
		public void SetBonesToSetupPose() { foreach (Bone b in Bones) b.SetToSetupPose(); }
		public void SetSlotsToSetupPose() { foreach (Slot s in Slots) s.SetToSetupPose(); }
	}

	public class TrackEntry
	{
		public Animation animation;
		public Animation Animation => animation;
		public bool Loop { get; set; }
		public float TrackTime { get; set; }
		public float TimeScale { get; set; } = 1f;
		/// <summary>Track time after which the entry is removed from its track (empty animations: their mix duration).</summary>
		public float TrackEnd { get; set; } = float.MaxValue;
		internal float trackLast = -1f, nextTrackLast = -1f;

		public float AnimationEnd => animation.Duration;
		/// <summary>True once the animation has played to its end at least once.</summary>
		public bool IsComplete => TrackTime >= AnimationEnd;
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);

		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		public SkeletonData Data { get; }
		/// <summary>Raised each time a track's animation reaches its end (each loop when looping).</summary>
		public event TrackEntryDelegate Complete;

		public AnimationState(SkeletonData data) { Data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null."); }

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = Data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
			return SetAnimation(trackIndex, animation, loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
			while (tracks.Count <= trackIndex) tracks.Add(null);
			// The new entry replaces the old one at once, with no mixing from the previous entry
			// and no Start, Interrupt or End events, all of which spine-csharp's AnimationState
			// provides.
			return tracks[trackIndex] = new TrackEntry { animation = animation, Loop = loop };
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			// The empty animation replaces the current entry right away, so the previous animation
			// stops at once; in spine-csharp it mixes out over mixDuration.
			TrackEntry entry = SetAnimation(trackIndex, EmptyAnimation, false);
			entry.TrackEnd = mixDuration;
			return entry;
		}

		public void SetEmptyAnimations(float mixDuration)
		{
			for (int i = 0; i < tracks.Count; i++) if (tracks[i] != null) SetEmptyAnimation(i, mixDuration);
		}

		public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

		/// <summary>Advances every track by delta * the entry's TimeScale, then raises Complete for
		/// each entry whose animation reached its end (as Spine does when the state is applied).</summary>
		public void Update(float delta)
		{
			var completed = new List<TrackEntry>();
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				if (e == null) continue;
				e.trackLast = e.nextTrackLast;
				if (e.trackLast >= e.TrackEnd) { tracks[i] = null; continue; }
				e.TrackTime += delta * e.TimeScale;
				float duration = e.AnimationEnd;
				bool complete = e.Loop
					? duration == 0f || e.trackLast % duration > e.TrackTime % duration
					: e.TrackTime >= duration && e.trackLast < duration;
				if (complete) completed.Add(e);
				e.nextTrackLast = e.TrackTime;
			}
			foreach (TrackEntry e in completed) Complete?.Invoke(e);
		}
	}
}
