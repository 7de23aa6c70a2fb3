/*
 * Declares view updates for lily pads, token parts and teleport numbers on cells.
 */
using MeldeFen.Match3;
using UnityEngine;
using Gamelogic.Grids;  

public interface IUtils
{
  void UpdateLillyPad(MeldeFen.Match3.CellController cell);
  void UpdateTokenPartView(Transform prefab, Transform partTr);
  void UpdateTeleportUI(CellController cell, int teleportNumber);
}
