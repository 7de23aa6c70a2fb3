/*
 * Base for mechanic nodes. It registers their prefabs with the shared pool and keeps the recycle
 * bins it created, so ClearRecycleBins releases exactly those.
 */
using System.Collections.Generic;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class  AbstractMechanicBehaviour : MonoBehaviour
	{
		private readonly List<TrashManRecycleBin> _recycleBins = new List<TrashManRecycleBin>();
		
		public AbstractMechanicBehaviour()
        {}

		/// <summary>
		/// Accepts a Transform, a MonoBehaviour (whose transform is used) or a collection of
		/// Transforms, each registered with the same preload. Any other value fails the cast.
		/// </summary>
		protected void AddRecycleBin(object obj, int preload = 0)
		{
			var transform = obj as Transform;
			if (transform == null)
			{
				var monoBehaviour = obj as MonoBehaviour;
				if (monoBehaviour != null) transform = monoBehaviour.transform;
			}
			if (transform != null)
			{
				AddTransformRecycleBin(transform, preload);
			}
			else
			{
				AddArrayRecycleBin((IEnumerable<Transform>) obj, preload);
			}
		}

		private void AddTransformRecycleBin(Transform prefab, int preload)
		{
			Singleton<M3Core>.Instance.Pool.AddRecycleBin(prefab, _recycleBins, preload);
		}

		private void AddArrayRecycleBin(IEnumerable<Transform> prefabs, int preload)
		{
			foreach (var prefab in prefabs)
			{
				AddTransformRecycleBin(prefab, preload);
			}
		}

		public void ClearRecycleBins()
		{
			Singleton<M3Core>.Instance.Pool.ClearRecycleBins(_recycleBins);
		}
	}
}
