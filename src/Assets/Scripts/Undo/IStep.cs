/*
 * Declares an undoable step that accepts added actions and can be undone.
 */
using System;

namespace Assets.Scripts.Undo
{
	public interface IStep
	{
		void Undo();
		void AddAction(Action action);
	}
}
