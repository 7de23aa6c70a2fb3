/*
 * Item container for toolbar tiles, adding nothing to ItemsController.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using Items.Common;

namespace MeldeFen.Match3.Code.Mock._2018
{
    public class ToolbarTiles : ItemsController<ToolbarTile>
    {
    }
}
