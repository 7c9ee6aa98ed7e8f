/*
 * Identifies a project by workspace, project number and mode, built either from explicit values or
 * from a sequence of one or three integers. Instances compare by value: equality, hashing and both
 * operators use the same three fields, and IsReadOnly reports whether the mode is ReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    public class EnterpriseProjectId
    {
        public int WorkspaceId { get; }

        public int ProjectId { get; }

        public ProjectMode Mode { get; }

        public EnterpriseProjectId(
            int workspaceId,
            int projectId,
            ProjectMode mode)
        {
            WorkspaceId = workspaceId;
            ProjectId = projectId;
            Mode = mode;
        }

        public EnterpriseProjectId(IEnumerable<int> parts)
        {
            var idParts = parts?.ToArray();
            // Null, or any count other than one or three, throws an ArgumentException with no
            // message.
            if (idParts == null || (idParts.Length != 1 && idParts.Length != 3))
            {
                throw new ArgumentException();
            }

            // A single part, such as [7], yields workspace 7, project -1 and mode New.
            if (idParts.Length == 1)
            {
                WorkspaceId = idParts[0];
                ProjectId = -1;
                Mode = ProjectMode.New;

                return;
            }

            WorkspaceId = idParts[0];
            ProjectId = idParts[1];
            // The third part is taken as ProjectMode's underlying integer value.
            Mode = (ProjectMode) idParts[2];
        }

        public bool IsReadOnly() => Mode == ProjectMode.ReadOnly;

        #region IEquatable

        protected bool Equals(EnterpriseProjectId other)
        {
            return
                WorkspaceId == other.WorkspaceId &&
                ProjectId == other.ProjectId &&
                Mode == other.Mode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact runtime type matching means a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((EnterpriseProjectId) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal ids share a hash.
            return (((WorkspaceId*397) ^ ProjectId)*397) ^ Mode.GetHashCode();
        }

        public static bool operator ==(EnterpriseProjectId left, EnterpriseProjectId right)
        {
            // The static object.Equals returns true for two nulls and false for one null, so the
            // operators never dereference null.
            return Equals(left, right);
        }

        public static bool operator !=(EnterpriseProjectId left, EnterpriseProjectId right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
