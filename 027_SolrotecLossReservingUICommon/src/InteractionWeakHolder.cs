/*
 * Hands out an interaction request held only weakly: the same instance while something else keeps
 * it alive, and a new one once it has been collected.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace Solrotec.LossReserving.UI.Common
{
	public class InteractionWeakHolder<T> where T : Notification
	{
		private WeakReference _target;

		public InteractionRequest<T> Request
		{
			get
			{
				var target = _target == null ? null :
					(InteractionRequest<T>) _target.Target;

				if (target != null) return target;
				target = new InteractionRequest<T>();
				_target = new WeakReference(target);
				return target;
			}
		}
	}
}
