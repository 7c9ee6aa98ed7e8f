/*
 * Supplies the fixed set of segment math choices, each pairing a SegmentMathOperation with the
 * symbol shown for it. The constructor fills the list, so every new instance starts with three
 * entries in this order: a blank for Nothing, then plus for Add and minus for Subtract.
 */
using Prirebex.Model.Interface;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class SegmentMathOperationReference
    {
        public SegmentMathOperation SegmentMathOperation { get; set; }
        public string Operation { get; set; }
    }

    public class SegmentMathOperationReferenceValues : List<SegmentMathOperationReference>
    {
        public SegmentMathOperationReferenceValues() 
        {
            InitializeOperations();
        }

        private void InitializeOperations()
        {
            // The Nothing entry displays a single space rather than empty text.
            Add(new SegmentMathOperationReference()
            {
                Operation = " ",
                SegmentMathOperation = SegmentMathOperation.Nothing
            });
            Add(new SegmentMathOperationReference()
            {
                Operation = "+",
                SegmentMathOperation = SegmentMathOperation.Add
            });

            Add(new SegmentMathOperationReference()
            {
                Operation = "-",
                SegmentMathOperation = SegmentMathOperation.Subtract
            });
        }
    }
}
