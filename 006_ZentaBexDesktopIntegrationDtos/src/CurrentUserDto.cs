/*
 * Holds a user id and key with a list of workspace ids, null until set.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class CurrentUserDto
    {
        public string UserId { get; set; }
        public string UserKey { get; set; }
        public List<int> WorkspaceIds { get; set; }
    }
}
