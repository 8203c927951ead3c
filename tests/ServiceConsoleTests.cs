using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>Tests that start the server share its ports, so they run one after another.</summary>
    [CollectionDefinition("service", DisableParallelization = true)]
    public class ServiceCollection { }

    [Collection("service")]
    public class ServiceConsoleTests
    {
        [Fact]
        public void TypedCommandsAnswerRestartAndShutDownTheServer()
        {
            using (var service = new RunningService())
            {
                Assert.Contains("Running", RunningService.Get("/api/status"));
                Assert.Contains("Running", RunningService.Get("/status.html", 8081));

                service.Type("help");
                Assert.NotNull(service.WaitFor("kick all                  - disconnect all users"));
                service.Type("kick nobody");
                Assert.NotNull(service.WaitFor("user not found or not connected"));
                service.Type("hepl");
                Assert.NotNull(service.WaitFor("syntax error - typ help"));

                service.Type("restart");
                Assert.NotNull(service.WaitFor("Starting WorkFlow Portal"));
                Assert.NotNull(service.WaitFor("max file l"));
                Assert.Contains("Running", RunningService.Get("/api/status"));

                service.Type("shutdown");
                Assert.True(service.Exited(30));
            }
        }
    }
}
