using UnityEngine;

namespace MeldeFen.TK2DEasyBinding.MonoView
{
	/// <summary>
	/// Base of every view. A view with a Path is a screen: its bindings live under that path and it
	/// is asked about the back key in ZOrder, highest first.
	/// </summary>
	public abstract class MonoAchetype : MonoBehaviour
	{
		public virtual string Path
		{
			get { return string.Empty; }
		}

		public virtual int ZOrder
		{
			get { return 0; }
		}

		/// <summary>
		/// True when the view consumed the back key.
		/// </summary>
		public virtual bool OnBackButton()
		{
			return false;
		}

		/// <summary>
		/// Remembers this view as its type's instance, so an inactive view can be found too.
		/// </summary>
		public abstract void CacheInstance();
	}
}
