// Stand-in for Unity's AsyncOperation: the progress of a scene load (done when the load was applied).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;

        public bool isDone { get { return m_Done; } }

        // 0.9 while the load waits for allowSceneActivation, as Unity reports it.
        public float progress { get { return m_Done ? 1f : allowSceneActivation ? 0f : 0.9f; } }

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            m_Done = true;
        }
    }
}
