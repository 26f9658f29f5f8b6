// Stand-in for the post-processing stack types that src/UnityEngine/PostProcessing lacks: the profile with its vignette settings, and GraphicsUtils.
using System;

namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
		public VignetteModel vignette = new VignetteModel();
	}

	[Serializable]
	public class VignetteModel
	{
		[Serializable]
		public struct Settings
		{
			public float intensity;
		}
		[SerializeField] Settings m_Settings;
		public bool enabled = true;
		public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
	}

	public static class GraphicsUtils
	{
		public static void Destroy(Object obj) { if (obj != null) Object.Destroy(obj); }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	/// <summary>Kept values only: no physics simulation.</summary>
	public class Rigidbody : Component
	{
		public float maxAngularVelocity { get; set; } = 7f;
		public Vector3 angularVelocity { get; set; }
		/// <summary>
		/// Mode, mass and the body's rotation are ignored and maxAngularVelocity is never applied,
		/// unlike Unity's AddRelativeTorque.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { angularVelocity += torque * Time.fixedDeltaTime; }
	}
}
