/*
 * Screens open and close through the shared EasyBinding instance, keyed by the expression each
 * subclass supplies; Path turns that same expression into the view's binding path.
 */
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View.Handler
{
	/// <summary>
	/// A screen driven through EasyBinding. propertyExpression names the view's visibility key,
	/// e.g. () => TitleVM.IsVisible, and the view's Path is that key without ".IsVisible".
	/// </summary>
	public abstract class AbstractViewHandler<T> : AbstractMonoView<T> where T : MonoAchetype
	{
		private const string VisibilitySuffix = ".IsVisible";

		protected static IBinding binding
		{
			get { return EasySingleton<EasyBinding>.Instance; }
		}

		protected abstract Expression<Func<object>> propertyExpression { get; }

		public override string Path
		{
			get
			{
				// A value-type member is boxed to object, which wraps it in a conversion node, so
				// the member is unwrapped first.
				var member = (propertyExpression.Body is UnaryExpression
					? ((UnaryExpression) propertyExpression.Body).Operand
					: propertyExpression.Body) as MemberExpression;
				if (member == null)
					return string.Empty;
				var key = member.ToString();
				// For example, "TitleVM.IsVisible" becomes "TitleVM"; a key without the suffix is
				// kept whole.
				return key.EndsWith(VisibilitySuffix) ? key.Substring(0, key.Length - VisibilitySuffix.Length) : key;
			}
		}

		public bool IsVisible
		{
			// activeSelf ignores whether parent objects are active.
			get { return gameObject.activeSelf; }
		}

		protected void OpenSelf()
		{
			binding.Open(propertyExpression);
		}

		public virtual void Close()
		{
			binding.Close(propertyExpression);
		}
	}
}
