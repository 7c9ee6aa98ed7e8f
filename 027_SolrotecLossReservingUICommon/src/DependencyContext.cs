/*
 * Abstract base with no state; each subclass supplies its own Invalidate.
 */
namespace Solrotec.LossReserving.UI.Common
{
	public abstract class DependencyContext {

		protected DependencyContext() { }

		public abstract void Invalidate();
	}
}
