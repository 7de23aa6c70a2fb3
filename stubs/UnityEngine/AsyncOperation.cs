// Stand-in for Unity's AsyncOperation: the progress of a scene load (done when the load was applied).
namespace UnityEngine
{
    public class AsyncOperation
    {
        private bool m_Done;

        public bool isDone { get { return m_Done; } }

        internal void Finish()
        {
            m_Done = true;
        }
    }
}
