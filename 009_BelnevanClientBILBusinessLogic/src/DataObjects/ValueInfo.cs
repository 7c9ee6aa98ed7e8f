/*
 * Describes how a requested value should be delivered: its shape, its .NET type, the value and
 * error callbacks, and an opaque caller bag. The modifier methods return altered copies and leave
 * the original unchanged.
 */
namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    using System;

    public class ValueInfo
    {
        public ValueInfo(ValueShape theMyShape, Type theValueType, ValueCallback theCallback, ErrorCallback theErrorCallback, object theCallbackBag = null, string theSubRequestID = "")
        {
            this.MyShape = theMyShape;
            this.ValueType = theValueType;
            this.Callback = theCallback;
            this.ErrorCallback = theErrorCallback;
            this.CallbackBag = theCallbackBag;
        }

        public ValueInfo ChangeBag(object theCallbackBag)
        {
            // MemberwiseClone is a shallow copy, so the callbacks and any bag object are shared
            // with the original.
            ValueInfo info = (ValueInfo)base.MemberwiseClone();
            info.CallbackBag = theCallbackBag;
            return info;
        }

        public ValueInfo Clone()
        {
            // Builds the copy through the constructor rather than MemberwiseClone.
            return new ValueInfo(this.MyShape, this.ValueType, this.Callback, this.ErrorCallback, this.CallbackBag, "");
        }

        public bool IsValid()
        {
            // Checks only the two callbacks; shape and type are not checked.
            return ((this.Callback != null) && (this.ErrorCallback != null));
        }

        public ValueInfo SetShapeValueType(ValueShape theMyShape, Type theValueType)
        {
            ValueInfo info = (ValueInfo)base.MemberwiseClone();
            info.MyShape = theMyShape;
            info.ValueType = theValueType;
            return info;
        }

        public ValueInfo SetShapeValueTypeBag(ValueShape theMyShape, Type theValueType, object theCallbackBag)
        {
            // Reuses SetShapeValueType, so a single copy is made and then only its bag is
            // replaced.
            ValueInfo info = this.SetShapeValueType(theMyShape, theValueType);
            info.CallbackBag = theCallbackBag;
            return info;
        }

        public ValueShape MyShape { get; set; }

        public Type ValueType { get; set; }

        public ValueCallback Callback { get; set; }

        public ErrorCallback ErrorCallback { get; set; }

        public object CallbackBag { get; set; }
    }
}
