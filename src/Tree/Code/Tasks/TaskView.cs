using Items.Common;
using State;

namespace Tree.Code.Tasks
{
    /// <summary>
    /// A row of the task panel: a thing of the active floor to fix for stars, or a cat to invite
    /// to a floor that has none.
    /// </summary>
    public class TaskView : ItemController
    {
        public tk2dUIItem Button;
        public tk2dSprite Icon;
        public tk2dTextMesh Text;

        private int _price;
        private int _thingIndex;
        private string _floorKey;

        /// <summary>
        /// A thing costs as many stars as the floor's number from the ground: one a thing on the
        /// first floor, the single star the room-fixing tutorial waits for.
        /// </summary>
        public void Init(int floorsToClear, int thingIndex)
        {
            _price = floorsToClear;
            _thingIndex = thingIndex;
            Icon.SetSprite(thingIndex + "_Good");
            Text.text = _price.ToString();
            Button.OnClick += Fix;
        }

        public void InitInviteBlackie(string floorKey)
        {
            _floorKey = floorKey;
            Icon.gameObject.SetActive(false);
            Text.text = StateHolder.GetTranslation("Tree/invite_evdero");
            name = "Invite";
            Button.OnClick += Invite;
        }

        /// <summary>
        /// Without the stars the row only shakes. Otherwise the row stops taking taps, so a second
        /// tap during the panel's fade cannot pay twice, the stars are spent and saved at once, the
        /// panel closes and the active room starts the fix.
        /// </summary>
        private void Fix()
        {
            var save = StateHolder.Instance.Save;
            if (save.MetaStars < _price)
            {
                Assets.Scripts.Constants.ShakeScale(1, transform);
                return;
            }
            Button.OnClick -= Fix;
            save.MetaStars -= _price;
            StateHolder.Instance.SaveGame();
            TreeView.Instance.UpdateMetaStarsView();
            TreeView.Instance.TasksView.Close();
            FloorController.ActiveRoomHanlder.StartFixing(_thingIndex);
        }

        /// <summary>
        /// The panel closes and the tree scrolls to the floor before the cat arrives there.
        /// </summary>
        private void Invite()
        {
            Button.OnClick -= Invite;
            var treeView = TreeView.Instance;
            treeView.TasksView.Close();
            var index = System.Array.IndexOf(RoomHanlder.FLOORS, _floorKey);
            treeView.ScrollToFloorAndDo(index, treeView.TasksView.AddBlackie);
        }
    }
}
