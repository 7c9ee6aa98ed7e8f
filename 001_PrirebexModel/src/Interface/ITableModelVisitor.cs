/*
 * One Visit overload per table kind; out T makes it covariant, so an ITableModelVisitor<string>
 * can be used as an ITableModelVisitor<object>.
 */
namespace Prirebex.Model.Interface
{
    public interface ITableModelVisitor<out T>
    {
        T Visit(IInputModel input);
        T Visit(IExhibitModel input);
        T Visit(IMethodModel method);
        T Visit(IScalarModel input);
        T Visit(IAdjustmentModel input);
    }
}
