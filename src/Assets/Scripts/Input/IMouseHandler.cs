/*
 * Declares mouse down, move and up handlers in world coordinates, plus per-frame update and clear.
 */
using UnityEngine;

namespace Assets.Scripts.Input
{
	public interface IMouseHandler
	{
		void OnMouseDown(Vector3 worldPosition);
		void OnMouseMove(Vector3 worldPosition);
		void OnMouseUp(Vector3 worldPosition);
		void Update();
		void Clear();
	}
}
