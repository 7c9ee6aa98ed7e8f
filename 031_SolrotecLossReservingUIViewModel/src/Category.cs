/*
 * Pairs a display name with a predicate selecting which table items belong under it.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel
{
     public class Category
     {
         public Func<SegmentTableMathItemConfigurationViewModel, bool> TableFilter { get; set; }
         public string Name { get; set; }
     }
}
