/*
 * Keeps its request through a weak reference. It returns the live instance if one exists, and
 * creates and stores a fresh one after collection.
 */
using Belnevan.Client.Common.Interaction;
using System;

namespace Solrotec.LossReserving.UI.Common
{
	public class NovusInteractionWeakHolder<T> where T : Notification
	{
		private WeakReference _target;

		public NovusInteractionRequest<T> Request
		{
			get
			{
				var target = _target == null ? null :
					(NovusInteractionRequest<T>)_target.Target;

				if (target != null) return target;
				target = new NovusInteractionRequest<T>();
				_target = new WeakReference(target);
				return target;
			}
		}
	}
}
