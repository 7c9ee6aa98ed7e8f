/*
 * Pairs a value with a display name, both fixed at construction.
 */
namespace Prirebex.ViewModel
{
	public class Named<T>
	{
		public T Value { get; }

		public string Name { get; }

		public Named(T value, string name)
		{
			Name = name;
			Value = value;
		}
	}
}
