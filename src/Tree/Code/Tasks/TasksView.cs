using Items.Common;

namespace Tree.Code.Tasks
{
    /// <summary>
    /// The rows of the tree's task panel.
    /// </summary>
    public class TasksView : ItemsController<TaskView>
    {
    }
}
