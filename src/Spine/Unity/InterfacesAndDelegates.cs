/*
 * Unity-side Spine contracts: interfaces exposing a component's skeleton, data asset, renderer or
 * animation state, plus bone-update events and the buffer bundle handed to mesh generator
 * callbacks.
 */
using Spine;
using UnityEngine;

namespace Spine.Unity
{
	public interface IAnimationStateComponent
	{
		AnimationState AnimationState { get; }
	}
	public interface IHasSkeletonComponent
	{
		ISkeletonComponent SkeletonComponent { get; }
	}
	public interface IHasSkeletonDataAsset
	{
		SkeletonDataAsset SkeletonDataAsset { get; }
	}
	public interface IHasSkeletonRenderer
	{
		SkeletonRenderer SkeletonRenderer { get; }
	}
	public interface ISkeletonAnimation
	{
		event UpdateBonesDelegate UpdateLocal;
		
		event UpdateBonesDelegate UpdateWorld;

		event UpdateBonesDelegate UpdateComplete;
		Skeleton Skeleton { get; }
	}
	public interface ISkeletonComponent
	{
		SkeletonDataAsset SkeletonDataAsset { get; }

		Skeleton Skeleton { get; }
	}
	/// <summary>
	/// Passed by value, but its array fields are references, so a callback that edits buffer
	/// contents edits the generator's arrays, while reassigning a field or vertexCount changes only
	/// the copy.
	/// </summary>
	public struct MeshGeneratorBuffers
	{
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}
	public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}
