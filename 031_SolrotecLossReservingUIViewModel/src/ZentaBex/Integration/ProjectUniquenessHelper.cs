/*
 * Decides whether a project's structural settings have drifted from the uniqueness snapshot stored
 * on the ProjectViewModel, comparing field by field the same settings CreateProjectUniquenessDto
 * copies.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration {
    public static class ProjectUniquenessHelper {

        public static bool ProjectIdentityChanged(ProjectViewModel projectViewModel) {
            // With no stored snapshot there is nothing to compare against, so the project is
            // reported as unchanged rather than changed.
            if (projectViewModel.ProjectUniqueness == null) {
                return false;
            }

            var projectUniqueness = projectViewModel.ProjectUniqueness;
            var currentProjectSettings = projectViewModel.Settings;

            // A single differing field makes the result true. Exposure type counts as unchanged
            // when it equals either ExpoType.GenericPeriod or ExpoType.Name, so a snapshot holding
            // the Name passes even though GenericPeriod differs.
            var projectIdentityChanged =
                projectUniqueness.NumberOfExposurePeriods != currentProjectSettings.nExpoPeriods ||
                projectUniqueness.NumberOfDevelopmentPeriods != currentProjectSettings.nDevlPeriods ||
                projectUniqueness.LengthOfExposurePeriods != currentProjectSettings.ExpoPeriodLength ||
                projectUniqueness.LengthOfDevelopmentPeriods != currentProjectSettings.LenDevlPeriods ||
                projectUniqueness.YearOfFirstExposurePeriod != currentProjectSettings.FirstExposurePeriodYear ||
                projectUniqueness.EndingMonthOfFirstExposurePeriod != currentProjectSettings.FirstExposurePeriodEndMonth ||
                projectUniqueness.FirstDevelopmentAgeInMonths != currentProjectSettings.FirstDevelopmentMonth ||
                projectUniqueness.LengthOfLastCalendarPeriodInMonths != currentProjectSettings.LenLastCalPeriod ||
                (projectUniqueness.ExposurePeriodType != currentProjectSettings.ExpoType.GenericPeriod &&
                 projectUniqueness.ExposurePeriodType != currentProjectSettings.ExpoType.Name) ||
                projectUniqueness.FirstExposurePeriodIncludesAllPrior != currentProjectSettings.IsFirstExpPerIncAllPrior;

            return projectIdentityChanged;
        }
    }
}
