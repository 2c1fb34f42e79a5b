/*
 * Covers Core's operation, config, process and model layers, calling InstanceManager directly and
 * mostly starting from freshly reset data. Tasks are built with a placeholder repository id,
 * "given", so each test can see whether BuildTask replaces it. Validation is checked as
 * all-or-nothing: a list with one bad task must leave both config.json and master.db empty. JSON
 * and XML round trips check the wire names of the kind types and the repository record sent to the
 * backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Jp.Zendebex.Client.Core;
using Jp.Zendebex.Client.Core.Model;
using Newtonsoft.Json;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    public class CoreTests
    {
        private static Task NewTask(DirectionKind direction, ContinuityKind continuity, long? interval, LocationKind kind, string localPath, string repositoryPath)
        {
            // RepositoryId "given" is a marker; it shows whether BuildTask keeps the id or
            // replaces it with the configured repository.
            var task = new Task() { Direction = direction, Continuity = continuity, Interval = interval, RepositoryId = "given" };
            task.Locations.Add(new Location() { Kind = kind, Label = "label", LocalPath = localPath, RepositoryPath = repositoryPath });
            return task;
        }

        [Fact]
        public void BuildTaskFillsUploadLocationsForThisRepository()
        {
            ResetData();
            Core.Config.RepositoryId = "mine";
            var custom = NewTask(DirectionKind.Upload, ContinuityKind.Multiple, 60, LocationKind.Custom, "/upload", null);
            Core.Operation.BuildTask(custom);
            // Uploads take the configured repository id, and a custom path "/upload" gets the
            // repository path "root/upload".
            Assert.Equal("mine", custom.RepositoryId);
            Assert.Equal("root/upload", custom.Locations[0].RepositoryPath);

            var known = NewTask(DirectionKind.Upload, ContinuityKind.Multiple, 60, LocationKind.Document, "/ignored", "ignored");
            Core.Operation.BuildTask(known);
            // For a known folder, the given local and repository paths are ignored. The repository
            // path becomes "home/document" and the local path becomes HOME/Documents.
            Assert.Equal("home/document", known.Locations[0].RepositoryPath);
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents"), known.Locations[0].LocalPath);
            Assert.Null(known.Locations[0].LocalCommonPath);

            var download = NewTask(DirectionKind.Download, ContinuityKind.OneShot, 60, LocationKind.Custom, "/restore", "mine/root/upload");
            Core.Operation.BuildTask(download);
            // A one-shot download loses its interval but keeps the repository id it was given.
            Assert.Null(download.Interval);
            Assert.Equal("given", download.RepositoryId);
        }

        public static IEnumerable<object[]> InvalidTasks()
        {
            // Invalid cases, in order: null direction, one-shot upload, upload without interval,
            // custom upload without local path, download with multiple continuity, download of a
            // known folder, and custom download without repository path.
            yield return new object[] { NewTask(null, ContinuityKind.Multiple, 60, LocationKind.Custom, "/a", null) };
            yield return new object[] { NewTask(DirectionKind.Upload, ContinuityKind.OneShot, 60, LocationKind.Custom, "/a", null) };
            yield return new object[] { NewTask(DirectionKind.Upload, ContinuityKind.Multiple, null, LocationKind.Custom, "/a", null) };
            yield return new object[] { NewTask(DirectionKind.Upload, ContinuityKind.Multiple, 60, LocationKind.Custom, null, null) };
            yield return new object[] { NewTask(DirectionKind.Download, ContinuityKind.Multiple, null, LocationKind.Custom, "/a", "b") };
            yield return new object[] { NewTask(DirectionKind.Download, ContinuityKind.OneShot, null, LocationKind.Desktop, "/a", "b") };
            yield return new object[] { NewTask(DirectionKind.Download, ContinuityKind.OneShot, null, LocationKind.Custom, "/a", null) };
        }

        [Theory]
        [MemberData(nameof(InvalidTasks))]
        public void RegisterTasksRejectsTheWholeListWhenOneTaskIsInvalid(Task invalid)
        {
            ResetData();
            Core.Config.RepositoryId = "mine";
            var valid = NewTask(DirectionKind.Upload, ContinuityKind.Multiple, 60, LocationKind.Custom, "/upload", null);
            // The valid task comes first, so a pass only if the whole list is checked before
            // anything is written.
            var error = Assert.Throws<Error>(() => Core.Operation.RegisterTasks(new List<Task>() { valid, invalid }));
            Assert.Equal(1400, error.ErrorCode);
            Assert.Equal("INVALID_PARAMETER", error.Detail);
            Assert.Empty(Core.Config.LoadClientConfig().Tasks);
            // The count must be zero in the config and in the Tasks table alike.
            Assert.Equal(0L, (long) Scalar("master.db", "select count(*) from Tasks"));
        }

        [Fact]
        public void UploadsNeedARegisteredRepository()
        {
            ResetData();
            var upload = NewTask(DirectionKind.Upload, ContinuityKind.Multiple, 60, LocationKind.Custom, "/upload", null);
            // With no RepositoryId configured, building an upload throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Core.Operation.BuildTask(upload));
        }

        [Fact]
        public void TransferErrorsGetTheBackendsReactionAndKeepTheAccount()
        {
            ResetData();
            var account = new Account() { Credential = "Basic dTpw", Node = "http://node/dav" };
            Core.Config.Account = account;
            // Error 4401 yields a visible Skip, and the stored account (its Node here) is kept.
            var reaction = Core.Operation.HandleTransferError(4401);
            Assert.Same(ErrorReactionKind.Skip, reaction.Kind);
            Assert.False(reaction.Silent);
            Assert.Equal(account.Node, Core.Config.Account.Node);
        }

        [Fact]
        public void OwnerIdIsMadeOnceAndKept()
        {
            ResetData();
            // The first read creates a GUID. Later reads and the saved config return the same
            // value.
            var ownerId = Core.Config.OwnerId;
            Assert.True(Guid.TryParse(ownerId, out _));
            Assert.Equal(ownerId, Core.Config.OwnerId);
            Assert.Equal(ownerId, Core.Config.LoadClientConfig().OwnerId);
        }

        [Fact]
        public void LaunchStartsTheProgramWithQuotedArguments()
        {
            ResetData();
            var process = Core.Process.Launch(ProcessKind.TransferAgent, "plain", "with space", "quote\"inside", "back\\\"slash", "trail\\");
            try
            {
                // Each argument is quoted. An inner quote becomes \", a backslash before a quote
                // is doubled before the escaped quote, and a trailing backslash is doubled before
                // the closing quote (trail\ becomes "trail\\").
                Assert.Equal("\"plain\" \"with space\" \"quote\\\"inside\" \"back\\\\\\\"slash\" \"trail\\\\\"", process.StartInfo.Arguments);
                Assert.Equal(Path.Combine(Core.BinaryPath, "Jp.Zendebex.Client.TransferAgent.exe"), process.StartInfo.FileName);
                // The agent still running after one second shows it really started; finally kills
                // it in every case.
                Assert.False(process.WaitForExit(1000));
            }
            finally
            {
                process.Kill();
            }
        }

        [Fact]
        public void KindsAreReadAndWrittenByName()
        {
            // A null or unknown name gives null, not an exception; names use snake case, as
            // "one_shot" shows.
            Assert.Null(Kind<DirectionKind>.FromName(null));
            Assert.Null(DirectionKind.FromName("sideways"));
            Assert.Same(ContinuityKind.OneShot, ContinuityKind.FromName("one_shot"));
            Assert.Equal(12, Kind<KnownFolderKind>.Values.Count);

            // MissingMemberHandling.Error makes any unknown member fail deserialization.
            var settings = new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Error };
            var json = "[{\"task_id\":\"1\",\"direction\":\"upload\",\"continuity\":\"multiple\",\"repository_id\":null,\"interval\":15,"
                + "\"locations\":[{\"kind\":\"music\",\"label\":\"m\",\"repository_path\":null,\"local_path\":null,\"local_common_path\":null}]}]";
            var task = JsonConvert.DeserializeObject<IList<Task>>(json, settings).Single();
            Assert.Same(DirectionKind.Upload, task.Direction);
            Assert.Equal(15L, task.IntervalMinutes);
            Assert.Same(LocationKind.Music, task.Locations.Single().Kind);
            Assert.Same(KnownFolderKind.PublicMusic, task.Locations.Single().Kind.CommonFolder);
            // Serializing the parsed task reproduces the input exactly, nulls and member order
            // included.
            Assert.Equal(json, JsonConvert.SerializeObject(new[] { task }));
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<Task>("{\"unknown\":1}", settings));

            // TransferLogLevel values are written and read as lowercase names.
            Assert.Equal("\"warning\"", JsonConvert.SerializeObject(TransferLogLevel.Warning));
            Assert.Equal(TransferLogLevel.Fatal, JsonConvert.DeserializeObject<TransferLogLevel>("\"fatal\""));
        }

        [Fact]
        public void TheRepositorySentToTheBackendCarriesItsOwner()
        {
            ResetData();
            Core.Config.RepositoryId = "mine";
            Core.Config.RepositoryName = "desk";
            // The repository is built from the saved client config, which holds the id and name
            // set just before.
            var repository = Core.Config.CreateRepository(Core.Config.LoadClientConfig());
            var serializer = new XmlSerializer(typeof(Repository));
            var writer = new StringWriter();
            serializer.Serialize(writer, repository);
            var xml = writer.ToString();
            Assert.Contains("repository_id=\"mine\"", xml);
            Assert.Contains("product=\"tcc.win\"", xml);
            Assert.Contains("<Environment name=\"os\"", xml);
            var read = (Repository) serializer.Deserialize(new StringReader(xml));
            // The product attribute read back maps to ZendebexClientForWindows, and the owner's
            // machine name is Environment.MachineName.
            Assert.Same(ProductKind.ZendebexClientForWindows, read.Owner.Product);
            Assert.Equal(Core.VersionCode, read.Owner.VersionCode);
            Assert.Equal(Environment.MachineName, read.Owner.Machine.Name);
            // Exactly one Environment element is written.
            Assert.Single(read.Owner.Environments);
        }
    }
}
