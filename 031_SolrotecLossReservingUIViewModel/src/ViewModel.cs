/*
 * Base for bindable view models; Node builds a root on each read, holding DataNode then ModelsNode
 * when either is set.
 */
using System;
using Prism.Mvvm;
using System.Xml.Serialization;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	[Serializable]
	public abstract class ViewModel : BindableBase
	{
		[XmlIgnore]
		public Node Node
		{
			get
			{
				// A fresh root every get, so edits to the returned Node are not kept.
				var result = new Node();

				if (DataNode != null)
				{
					result.Children.Add(DataNode);
				}

				if (ModelsNode != null)
				{
					result.Children.Add(ModelsNode);
				}

				return result;
			}
		}

		[XmlIgnore]
		public Node DataNode { get; set; }

		[XmlIgnore]
		public Node ModelsNode { get; set; }

		protected ViewModel()
		{
		}
	}
}
