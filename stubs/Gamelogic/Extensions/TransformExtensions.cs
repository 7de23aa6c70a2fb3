// Stand-in for Gamelogic Extensions' Transform extension methods: set one part of a position,
// rotation or scale, reset them, and list or destroy children.
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Extensions
{
	public static class TransformExtensions
	{
		public static void SetY(this Transform transform, float y)
		{
			var position = transform.position;
			position.y = y;
			transform.position = position;
		}

		public static void SetZ(this Transform transform, float z)
		{
			var position = transform.position;
			position.z = z;
			transform.position = position;
		}

		public static void SetLocalX(this Transform transform, float x)
		{
			var position = transform.localPosition;
			position.x = x;
			transform.localPosition = position;
		}

		public static void SetLocalY(this Transform transform, float y)
		{
			var position = transform.localPosition;
			position.y = y;
			transform.localPosition = position;
		}

		public static void SetLocalZ(this Transform transform, float z)
		{
			var position = transform.localPosition;
			position.z = z;
			transform.localPosition = position;
		}

		public static void SetLocalXY(this Transform transform, float x, float y)
		{
			transform.localPosition = new Vector3(x, y, transform.localPosition.z);
		}

		public static void SetLocalXYZ(this Transform transform, float x, float y, float z)
		{
			transform.localPosition = new Vector3(x, y, z);
		}

		public static void SetScaleXY(this Transform transform, float x, float y)
		{
			transform.localScale = new Vector3(x, y, transform.localScale.z);
		}

		public static void SetScaleXYZ(this Transform transform, float x, float y, float z)
		{
			transform.localScale = new Vector3(x, y, z);
		}

		/// <summary>Sets the world rotation about Z, keeping the X and Y angles.</summary>
		public static void SetRotationZ(this Transform transform, float angle)
		{
			var angles = transform.eulerAngles;
			angles.z = angle;
			transform.eulerAngles = angles;
		}

		public static void SetLocalRotationZ(this Transform transform, float angle)
		{
			var angles = transform.localEulerAngles;
			angles.z = angle;
			transform.localEulerAngles = angles;
		}

		/// <summary>Local position zero, no local rotation, scale one.</summary>
		public static void ResetLocal(this Transform transform)
		{
			transform.ResetLocalPosition();
			transform.ResetLocalRotation();
			transform.ResetScale();
		}

		public static void ResetLocalPosition(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
		}

		public static void ResetLocalRotation(this Transform transform)
		{
			transform.localRotation = Quaternion.identity;
		}

		public static void ResetScale(this Transform transform)
		{
			transform.localScale = Vector3.one;
		}

		/// <summary>The direct children, in order.</summary>
		public static List<Transform> GetChildren(this Transform transform)
		{
			var children = new List<Transform>();

			foreach (Transform child in transform)
			{
				children.Add(child);
			}

			return children;
		}

		/// <summary>Destroys the game object of every direct child (at the end of the frame, as Destroy does).</summary>
		public static void DestroyChildren(this Transform transform)
		{
			foreach (var child in transform.GetChildren())
			{
				Object.Destroy(child.gameObject);
			}
		}
	}
}
