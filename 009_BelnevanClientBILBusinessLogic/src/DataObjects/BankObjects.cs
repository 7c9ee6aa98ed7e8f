/*
 * Two delegate signatures for reporting a tagged value or an error back to a requester.
 */
namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    public delegate bool ErrorCallback(object IAm, string TagName, ValueInfo OriginatingInfo, string ErrorMessage);

    public delegate bool ValueCallback(object IAm, string TagName, ValueInfo OriginatingInfo, object RequestValue);
}
