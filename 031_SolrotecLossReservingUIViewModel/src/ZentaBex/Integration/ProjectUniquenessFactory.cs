/*
 * Captures a project's structural settings as a ProjectUniquenessDto, copying the same period
 * counts, lengths, start dates, exposure type and all-prior flag that
 * ProjectUniquenessHelper.ProjectIdentityChanged later compares against the live settings.
 */
using ZentaBex.DesktopIntegration.Dtos;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration {
    public static class ProjectUniquenessFactory {

        public static ProjectUniquenessDto CreateProjectUniquenessDto(ProjectViewModel projectViewModel) {
            // ProjectId stays null unless the project has a nonzero id and IsProjectCheckedOut
            // returns true, so a new or not checked-out project goes out without an id.
            int? projectId = null;

            // If the project id is zero, this is a save-as. The project id doesn't matter,
            // just create a ~ProjectUniquenessDto~ with the updated project data.
            if (projectViewModel.Id != 0 && projectViewModel.IsProjectCheckedOut()) {
                projectId = projectViewModel.Id;
            }

            var projectSettings = projectViewModel.Settings;

            // ExposurePeriodType is written from ExpoType.Name, which is one of the two forms
            // ProjectIdentityChanged accepts as unchanged.
            return new ProjectUniquenessDto {
                ProjectId = projectId,
                ProjectName = projectSettings.ProjectName,
                NumberOfExposurePeriods = projectSettings.nExpoPeriods,
                NumberOfDevelopmentPeriods = projectSettings.nDevlPeriods,
                LengthOfExposurePeriods = projectSettings.ExpoPeriodLength,
                LengthOfDevelopmentPeriods = projectSettings.LenDevlPeriods,
                YearOfFirstExposurePeriod = projectSettings.FirstExposurePeriodYear,
                EndingMonthOfFirstExposurePeriod = projectSettings.FirstExposurePeriodEndMonth,
                FirstDevelopmentAgeInMonths = projectSettings.FirstDevelopmentMonth,
                LengthOfLastCalendarPeriodInMonths = projectSettings.LenLastCalPeriod,
                ExposurePeriodType = projectSettings.ExpoType.Name,
                FirstExposurePeriodIncludesAllPrior = projectSettings.IsFirstExpPerIncAllPrior
            };
        }
    }
}
