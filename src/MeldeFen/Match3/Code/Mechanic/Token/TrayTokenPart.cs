/*
 * Filler token for a tray's extra cells that hands everything to its host: neighbour pops add the
 * host to the pop set, its own pop locks the host and pops it with the same context, and removing
 * a part removes the host.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class TrayTokenPart : AbstractToken
	{
		private TrayToken _host;

		public TrayTokenPart()
		{
		}

		public void Init(TrayToken host)
		{
			_host = host;
		}

		private void OnEnable()
		{
			OnRemovedFromModelEvent += OnRemoved;
			OnAddedToModelEvent += OnAdded;
		}

		private void OnAdded()
		{
		}

		private void OnRemoved()
		{
			// _host is set by Init, which TrayToken calls right after adding the part.
			Core.RemoveByPoint(_host.Point);
		}

		private void OnDisable()
		{
			OnRemovedFromModelEvent -= OnRemoved;
			OnAddedToModelEvent -= OnAdded;
		}
		public override bool IsFixed
		{
			get
			{
				return true;
			}
		}

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		public override bool CanBeRemovedByThisPop
		{
			get
			{
				return false;
			}
		}

		protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
		{
			set.Add(_host);
		}

		protected override void OnPop()
		{
			Core.Lock(new HashSet<AbstractToken>() {_host}, "Lock");
			_host.Pop(popContext, false, 0.1f);
		}
	}
}
