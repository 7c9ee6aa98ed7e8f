/*
 * Pairs a parameter name with a value typed as object, so any kind of value fits.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class BatchScriptParameterDTO
    {

        public string Name { get; set; }
        public object Value { get; set; }
    }
}
