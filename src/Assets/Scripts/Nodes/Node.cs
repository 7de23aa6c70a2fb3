using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Nodes
{
	/// <summary>
	/// One board of the solver's search tree: the board after moveAction was played on the
	/// parent's board. The root holds the starting board, no move and depth 0.
	/// </summary>
	public class Node
	{
		public List<JsonMapEntity> mapEntities;
		public List<Node> children = new List<Node>();
		public MoveAction moveAction;
		public Node parent;
		public int depth;
		public bool isWin;
		public RectPoint winPoint;

		public void AddChild(Node child)
		{
			children.Add(child);
		}

		/// <summary>
		/// The moves from the root down to this node, first move first, each as {x1, y1, x2, y2}:
		/// the form of InputController.solution and of the level file's solutions.
		/// </summary>
		public List<int[]> ToSolution()
		{
			var moves = new List<int[]>();
			for (var node = this; node.parent != null; node = node.parent)
			{
				var move = node.moveAction;
				moves.Insert(0, new[] {move.point1.X, move.point1.Y, move.point2.X, move.point2.Y});
			}
			return moves;
		}

		public void Print()
		{
			var moves = ToSolution().Select(move => "(" + move[0] + "," + move[1] + ")->(" + move[2] + "," + move[3] + ")");
			Debug.Log("depth " + depth + (isWin ? ", win at " + winPoint : string.Empty) + ": " + string.Join(" ", moves.ToArray()));
		}

		/// <summary>
		/// Nodes are equal when they play the same jump, so children.Contains finds a move already
		/// tried from the same parent.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as Node;
			if (other == null || moveAction == null || other.moveAction == null)
			{
				return ReferenceEquals(this, obj);
			}
			return moveAction.point1 == other.moveAction.point1 && moveAction.point2 == other.moveAction.point2;
		}

		public override int GetHashCode()
		{
			return moveAction == null ? 0 : moveAction.point1.GetHashCode() * 31 + moveAction.point2.GetHashCode();
		}
	}
}
