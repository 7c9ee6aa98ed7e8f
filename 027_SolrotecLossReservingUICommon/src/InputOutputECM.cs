/*
 * Two empty marker attributes, Input and Output, used to tag fields.
 */
using System;

namespace Solrotec.LossReserving.UI.Common
{
	public class InputAttribute : Attribute
	{
		public InputAttribute() { }
	}

	public class OutputAttribute : Attribute
	{
		public OutputAttribute() { }
	}
}
