using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    /// <summary>
    /// Represents a simplified batch script command for transfer between layers.
    /// </summary>
    public class BatchScriptCommandDto
    {
        public BatchScriptCommandDto()
        {
            // Starts as an empty list, not null, so callers can add parameters straight away.
            Parameters = new List<BatchScriptParameterDTO>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public List<BatchScriptParameterDTO> Parameters { get; set; }
    }
}
