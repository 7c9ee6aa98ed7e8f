/*
 * Runs the SDK's calls against the in-process server that SdkFixture starts once for the whole
 * class. Every test shares that server, so changes a test makes stay for the others: a created
 * project, a checkout, workspace definitions, lists and mappers. Most tests call one endpoint
 * group with a valid, an unknown and a forbidden id, and check how each outcome reaches the
 * caller: a value, null, false, an empty list or a specific exception type. Tests that need a
 * different token or key build a fresh SDK through the fixture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Newtonsoft.Json.Linq;
using Refit;
using Xunit;
using ZentaBex.DesktopIntegration.Dtos;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Tests
{
    /// <summary>
    /// The SDK's jobs against the replacement server, whose seed gives user alice (workspaces 1
    /// and 2, fact database 10), workspace 3 closed to her, projects 1 and 3 in workspace 1, batch
    /// script 1 and two batch jobs. Saves poll the server's task, which runs 6 s after it was
    /// queued: the first poll (after 5 s) finds it pending.
    /// </summary>
    public class ZentaBexSdkTests : IClassFixture<SdkFixture>
    {
        private readonly SdkFixture _fixture;
        /// <summary>
        /// The fixture's default SDK: it has a token but no user key, so the key comes from the
        /// server.
        /// </summary>
        private IZentaBexSdk Sdk => _fixture.Sdk;

        /// <summary>
        /// xUnit hands every test in the class the same fixture instance.
        /// </summary>
        public ZentaBexSdkTests(SdkFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task WhoAmI_ReadsTheUserWithoutALicence_AndTheServerChecksTokenAndKey()
        {
            var user = await Sdk.GetCurrentUser();

            // Comparing tuples checks the id and the key the client read in one assertion.
            Assert.Equal(("alice", "KEY-ALICE"), (user.UserId, user.UserKey));
            Assert.Equal(new[] { 1, 2, 10 }, user.WorkspaceIds);
            // The licence server is never asked and no certificate is stored: the SDK runs unlicensed.
            Assert.Null(_fixture.Licence.Certificate);

            // Each key needs its own SDK, because a connection keeps the first token and key it is
            // given. The right key gives two workspaces. A wrong key gets a 403, which the SDK
            // returns as an empty list and not as an error. An unknown token surfaces as
            // ApiException with status 401.
            Assert.Equal(2, (await _fixture.NewSdk("alice-token", "KEY-ALICE").GetWorkspaces()).Count());
            Assert.Empty(await _fixture.NewSdk("alice-token", "KEY-BOB").GetWorkspaces()); // 403 gives no workspaces
            var refused = await Assert.ThrowsAsync<ApiException>(() => _fixture.NewSdk("stranger", null).GetCurrentUser());
            Assert.Equal(401, (int)refused.StatusCode);
        }

        [Fact]
        public async Task TheMefExport_ReachesTheServerWithACachedSamlToken()
        {
            // What the SAML sign-in saves: with it, a "server;portal" SiteUrl needs no sign-in.
            var portal = new Uri(_fixture.Server.BaseUrl.Replace("/api", "/portal"));
            // The file goes in the configuration folder, which the fixture pointed at its temp
            // home. BinaryWriter writes a four-byte int, the current time as an eight-byte long,
            // then two length-prefixed strings.
            using (var writer = new BinaryWriter(File.Create(Path.Combine(Utilities.ConfigurationDir, "AESamlToken.dat"))))
            {
                writer.Write(2);
                writer.Write(DateTime.Now.ToBinary());
                writer.Write(portal.ToString());
                writer.Write("alice-token");
            }

            // The SDK here comes from the container's export, not from NewSdk. No token is passed
            // in code, and the licence service is composed in so the SDK's import of it can be
            // met.
            using (var container = new CompositionContainer(_fixture.Catalog))
            {
                container.ComposeExportedValue<ILicenseService>(_fixture.Licence);
                var sdk = container.GetExportedValue<IZentaBexSdk>();
                // The server and portal addresses are joined with a semicolon.
                sdk.SiteUrl = _fixture.Server.BaseUrl + ";" + portal;

                Assert.Equal("alice", (await sdk.GetCurrentUser()).UserId);
                Assert.Equal("Reserving", (await sdk.GetWorkspace(1)).WorkspaceName);
            }
        }

        [Fact]
        public async Task Workspaces_AndTodFactDatabase()
        {
            Assert.Equal(new[] { 1, 2 }, (await Sdk.GetWorkspaces()).Select(w => w.WorkspaceId));
            Assert.Equal("Pricing", (await Sdk.GetWorkspace(2)).WorkspaceName);
            // A forbidden workspace throws UnauthorizedAccessException, but a missing one returns
            // null.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Sdk.GetWorkspace(3));
            Assert.Null(await Sdk.GetWorkspace(99));

            Assert.Contains("Data.LoadDataFromTod", (await Sdk.GetTodFactDatabase(10)).Permissions);
            Assert.Null(await Sdk.GetTodFactDatabase(11));
        }

        [Fact]
        public async Task CreateOpenSaveAndCheckIn_PollTheServerTask()
        {
            var created = await Sdk.CreateProject(new ProjectDto
            {
                WorkspaceId = 1,
                ProjectName = "Marine",
                Segments = new List<SegmentDto> { new SegmentDto { SegmentName = "Hull" }, new SegmentDto { SegmentName = "Cargo" } }
            });
            // Segments come back in the order they were sent.
            Assert.Equal(new[] { "Hull", "Cargo" }, created.Segments.Select(s => s.SegmentName));

            var opened = await Sdk.GetProject(1, created.ProjectId);
            // Opening reports the current user as the project's checked-out user.
            Assert.Equal(("Marine", "alice"), (opened.ProjectName, opened.CheckedOutUser));
            Assert.Equal(created.Segments.Select(s => s.SegmentId), opened.Segments.Select(s => s.SegmentId));
            // Unlike a missing workspace, a missing project surfaces as ApiException.
            await Assert.ThrowsAsync<ApiException>(() => Sdk.GetProject(1, 999));

            opened.ProjectName = "Marine 2024";
            // Each save polls the server task, which first shows as pending, so every save here
            // takes several seconds. A successful save raises ProjectVersion to 2.
            Assert.True(await Sdk.UpdateProject(opened));
            var saved = await Sdk.GetProject(1, created.ProjectId);
            Assert.Equal(("Marine 2024", 2), (saved.ProjectName, saved.ProjectVersion));

            // A table library changed against a version the workspace no longer has is refused.
            saved.TableLibraryChanged = true;
            // Version 3 is one the workspace does not have, so the check-in is refused with
            // VersionConflictException.
            saved.TableLibraryVersion = 3;
            saved.TableLibrary = new JObject();
            await Assert.ThrowsAsync<VersionConflictException>(() => Sdk.UpdateAndCheckInProject(saved));

            saved.TableLibraryChanged = false;
            Assert.True(await Sdk.UpdateAndCheckInProject(saved));
            // A successful check-in clears CheckoutFlag.
            Assert.False((await Sdk.GetProjectInfo(1, created.ProjectId)).CheckoutFlag);
            // No longer checked out: the server refuses the save at once.
            Assert.False(await Sdk.UpdateProject(saved));
        }

        [Fact]
        public async Task CheckOut_Status_Undo_CheckIn()
        {
            Assert.True(await Sdk.CheckOutProject(1, 3));
            // ThrowsAsync<Exception> matches only the exact type, so a second checkout by the same
            // user must throw a plain Exception carrying this message.
            var refused = await Assert.ThrowsAsync<Exception>(() => Sdk.CheckOutProject(1, 3));
            Assert.Equal("The project is already checked out to you.", refused.Message);
            Assert.Equal("Owned", await Status(3));

            Assert.True(await Sdk.UndoCheckOutProject(1, 3));
            Assert.Equal("Available", await Status(3));
            // Check-in after an undo has nothing to check in, so it returns false.
            Assert.False(await Sdk.CheckInProject(1, 3));

            Assert.True(await Sdk.CheckOutProject(1, 3));
            Assert.True(await Sdk.CheckInProject(1, 3));
            Assert.Equal("Available", await Status(3));
            // An unknown workspace here throws NotSupportedException.
            await Assert.ThrowsAsync<NotSupportedException>(() => Sdk.GetCheckoutStatus(99, new[] { 3 }));
        }

        /// <summary>
        /// Asks about the project and the unknown id 999, then reads "status" from the first entry
        /// only, as a JObject.
        /// </summary>
        private async Task<string> Status(int projectId) =>
            (string)((JObject)(await Sdk.GetCheckoutStatus(1, new[] { projectId, 999 })).First())["status"];

        [Fact]
        public async Task ProjectUniqueness_Status_Settings_Info_AndSegmentDimensions()
        {
            var shape = new ProjectUniquenessDto
            {
                ProjectName = "AUTO liability", NumberOfExposurePeriods = 10, NumberOfDevelopmentPeriods = 10,
                LengthOfExposurePeriods = 12, LengthOfDevelopmentPeriods = 12, YearOfFirstExposurePeriod = 2015,
                EndingMonthOfFirstExposurePeriod = 12, FirstDevelopmentAgeInMonths = 12, LengthOfLastCalendarPeriodInMonths = 12,
                ExposurePeriodType = "Accident"
            };
            // Without a ProjectId the shape is reported as not unique. Setting ProjectId to 1
            // makes the same shape unique, and so does clearing the id and changing
            // NumberOfExposurePeriods from 10 to 20.
            Assert.False(await Sdk.CheckProjectUniqueness(1, shape));
            shape.ProjectId = 1;
            Assert.True(await Sdk.CheckProjectUniqueness(1, shape));
            shape.ProjectId = null;
            shape.NumberOfExposurePeriods = 20;
            Assert.True(await Sdk.CheckProjectUniqueness(1, shape));

            Assert.True(await Sdk.UpdateProjectStatus(1, 1, "In Review/1"));
            // An unknown project returns false, not an exception.
            Assert.False(await Sdk.UpdateProjectStatus(1, 999, "In Review/1"));

            Assert.True((await Sdk.GetSettings(1, 1, 1)).LockDataFromDTO);
            Assert.False((await Sdk.GetSettings(2, 2, 0)).LockDataFromDTO);
            var info = await Sdk.GetProjectInfo(1, 1);
            Assert.Equal((1, 1, false), (info.ProjectId, info.Level, info.CheckoutFlag));
            Assert.Null(await Sdk.GetProjectInfo(1, 999));

            var dimensions = new DimensionValuesDto();
            dimensions.System["State"] = "CA";
            Assert.True(await Sdk.CreateSegmentDimensions(1, 1, 2, dimensions));
            // Segment 2 accepts the dimensions and segment 99 returns false.
            Assert.False(await Sdk.CreateSegmentDimensions(1, 1, 99, dimensions));
        }

        [Fact]
        public async Task TableLibrary_VersionConflict()
        {
            // Workspace 2 starts with no definitions. A set with no Version gets version 1; the
            // next set with no Version conflicts; passing Version = 1 succeeds and gives version
            // 2.
            Assert.Null(await Sdk.GetWorkspaceUdoDefinitions(2, null));
            var first = await Sdk.SetWorkspaceUdoDefinitions(2, new WorkspaceUdoDefinitionsDto { WorkspaceId = 2, UdoDefinition = "{\"tables\":[]}" });
            Assert.Equal(1, first.Version);

            await Assert.ThrowsAsync<VersionConflictException>(() =>
                Sdk.SetWorkspaceUdoDefinitions(2, new WorkspaceUdoDefinitionsDto { WorkspaceId = 2, UdoDefinition = "stale" }));
            var second = await Sdk.SetWorkspaceUdoDefinitions(2, new WorkspaceUdoDefinitionsDto { WorkspaceId = 2, UdoDefinition = "{\"tables\":[1]}", Version = 1 });
            Assert.Equal(2, second.Version);

            // Version 1 can still be fetched by number, while a null version returns the latest
            // one.
            Assert.Equal("{\"tables\":[]}", (await Sdk.GetWorkspaceUdoDefinitions(2, 1)).UdoDefinition);
            Assert.Equal(2, (await Sdk.GetWorkspaceUdoDefinitions(2, null)).Version);
            Assert.False(await Sdk.GetWorkspaceUdoLibraryLockStatus(2));
        }

        [Fact]
        public async Task ExportLists_ListCreateUpdateUniqueness()
        {
            var id = await Sdk.CreateExportedList(2, new NewExportListDTO { ListName = "Summary", ListType = "xls", ListData = "A1:C9" });
            // The update finds the list by name and type; an unknown name returns false.
            Assert.True(await Sdk.UpdateExportedListData(2, new UpdateExportListDataDTO { ListName = "Summary", ListType = "xls", ListData = "A1:D9" }));
            Assert.False(await Sdk.UpdateExportedListData(2, new UpdateExportListDataDTO { ListName = "Missing", ListType = "xls", ListData = "" }));

            var list = Assert.Single(await Sdk.GetExportedLists(2, "xls"));
            Assert.Equal((id, "A1:D9", "alice"), (list.ExportListId, list.ListData, list.LastModifiedBy));
            // Lists are filtered by ListType, so "pdf" finds nothing.
            Assert.Empty(await Sdk.GetExportedLists(2, "pdf"));

            // The name check ignores case, so "summary" clashes with "Summary". Passing the list's
            // own ExportListId removes the clash, and a different type is unique.
            Assert.False(await Sdk.CheckExportListUniqueness(2, new ExportListUniquenessDto { ListName = "summary", ListType = "xls" }));
            Assert.True(await Sdk.CheckExportListUniqueness(2, new ExportListUniquenessDto { ExportListId = id, ListName = "Summary", ListType = "xls" }));
            Assert.True(await Sdk.CheckExportListUniqueness(2, new ExportListUniquenessDto { ListName = "Summary", ListType = "pdf" }));
        }

        [Fact]
        public async Task MeasureMappers()
        {
            var id = await Sdk.CreateNewMeasureMapper(1, new MeasureMapperDTO { Name = "Paid", Mapping = "paid_loss" });
            await Sdk.UpdateMeasureMapper(1, id, new MeasureMapperDTO { Name = "Paid", Mapping = "paid_loss+alae" });

            var mapper = await Sdk.GetMeasureMapper(1, id);
            Assert.Equal(("paid_loss+alae", "alice"), (mapper.Mapping, mapper.LastModifyBy));
            // A mapper is visible only in its own workspace; workspace 3 is forbidden and throws.
            Assert.Contains(await Sdk.GetMeasureMappers(1), m => m.MapperId == id);
            Assert.DoesNotContain(await Sdk.GetMeasureMappers(2), m => m.MapperId == id);
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Sdk.GetMeasureMappers(3));
        }

        [Fact]
        public async Task BatchScript_AndBatchJobCancelled()
        {
            var script = await Sdk.GetBatchScript(1, 1);
            Assert.Equal(new[] { "OpenProject", "UpdateProjectStatus" }, script.Commands.Select(c => c.Name));
            // Script 1 belongs to workspace 1, so asking for it in workspace 2 gives null.
            Assert.Null(await Sdk.GetBatchScript(2, 1));

            // One seeded job is cancelled and the other is not.
            Assert.True(await Sdk.IsBatchJobCancelled(1, Guid.Parse("6f1c7e9a-0b4d-4c5e-9a51-2d3e4f5a6b7c")));
            Assert.False(await Sdk.IsBatchJobCancelled(1, Guid.Parse("0d2b4c6e-8f10-4a3b-9c5d-7e8f9a0b1c2d")));
        }
    }
}
