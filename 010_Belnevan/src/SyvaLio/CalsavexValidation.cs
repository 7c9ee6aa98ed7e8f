using System;

namespace SyvaLio
{
    /// <summary>
    /// Extension methods for validating numeric input values and arrays of values
    /// </summary>
     public static class CalsavexValidation
    {

        /// <summary>
        /// ContainsUserInput - Goes through an object and checks to see if it holds a value that is not NaN
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="theDataContainer"></param>
        /// <returns></returns>
         public static bool ContainsUserInput<T>(this T theDataContainer)
        {
            dynamic container = theDataContainer;
            // A null container counts as holding no input rather than throwing.
            if (container == null) return false;
            if (container.GetType().IsArray)
            {
                //Side: We don't want to check if an array is of Type "double" we want to check if it contains at least one value that is not NaN
                foreach (var obj in container)
                {
                    // The overload of double.IsNaN is chosen at run time. An int element converts
                    // to double, but an element with no numeric conversion throws a binder
                    // exception.
                    if (double.IsNaN(obj) == false) return true;
                }
                //If we've reach this point and we have not returned true yet then there is no user input found.
                return false;
            }
            // A non-array value is treated as a single number, and only NaN counts as empty.
            if ((double.IsNaN(container))) return false;
            return true;
        }


        /// <summary>
        /// Validates a single element
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="IsGreaterThan"></param>
        /// <param name="IsGreaterThanOrEqual"></param>
        /// <param name="IsLessThan"></param>
        /// <param name="IsLessThanOrEqual"></param>
        /// <param name="DoesNotContain"></param>
        /// <param name="OnlyContains"></param>
        /// <returns></returns>
        private static bool ValidateElement(dynamic obj, double IsGreaterThan = Double.NaN, double IsGreaterThanOrEqual = Double.NaN, double IsLessThan = Double.NaN, double IsLessThanOrEqual = Double.NaN, double[] DoesNotContain = null, double[] OnlyContains = null)
        {
            // All the checks are combined with &=, so a single failing criterion makes the element
            // invalid, and no criterion can make it valid again.
            Boolean returnValue = true;
           // NaN is the "no limit" marker for each bound, so a bound is applied only when a real
           // number is passed. Any comparison with a NaN value is false, so a NaN element fails
           // every bound that is set.
           if (double.IsNaN(IsGreaterThan) == false)
            {
                returnValue &= obj > IsGreaterThan;
            }
            if (double.IsNaN(IsGreaterThanOrEqual) == false)
            {
                returnValue &= obj >= IsGreaterThanOrEqual;
            }
            if (double.IsNaN(IsLessThan) == false)
            {
                returnValue &= obj < IsLessThan;
            }
            if (double.IsNaN(IsLessThanOrEqual) == false)
            {
                returnValue &= obj <= IsLessThanOrEqual;
            }
            if (DoesNotContain != null)
            {
                foreach (double check in DoesNotContain)
                {
                    returnValue &= obj != check;
                }

            }
            if (OnlyContains != null)
            {
                Boolean matched = false;
                foreach (double check in OnlyContains)
                {
                    matched |= obj == check;
                }
                returnValue &= matched;

            }
            return returnValue;
        }

        /// <summary>
        /// Validate By Criteria - goes through an object and checks if it fulfills some validation criteria
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="IsGreaterThan"></param>
        /// <param name="isGreaterThanOrEqual"></param>
        /// <param name="IsLessThan"></param>
        /// <param name="IsLessThanOrEqual"></param>
        /// <param name="DoesNotContain"></param>
        /// <param name="OnlyContains"></param>
        /// <returns></returns>
        public static bool ValidateByCriteria<T>(this T obj, double IsGreaterThan = Double.NaN, double isGreaterThanOrEqual = Double.NaN, double IsLessThan = Double.NaN, double IsLessThanOrEqual = Double.NaN, double[] DoesNotContain = null, double[] OnlyContains = null)
        {

            // obj must not be null, because GetType() is called on it before any check.
            if (obj.GetType().IsArray)
            {
                dynamic elements = obj;
                //Go through all elements contained by the array and perform validating checks on each element
                foreach (double element in elements)
                {
                    if (!ValidateElement(element, IsGreaterThan, isGreaterThanOrEqual, IsLessThan, IsLessThanOrEqual, DoesNotContain, OnlyContains))
                    {
                        //One element failed means that the criteria is not met for our array
                        return false;
                    }
                }
            }
            else
            {
                return ValidateElement(obj, IsGreaterThan, isGreaterThanOrEqual, IsLessThan, IsLessThanOrEqual, DoesNotContain, OnlyContains);
            }
            // An empty array has no element to fail, so it passes every criterion.
            return true;

        }
    }


}
