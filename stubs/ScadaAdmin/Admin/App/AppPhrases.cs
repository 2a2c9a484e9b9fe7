// Stand-in for the SCADA platform's Administrator phrases: the texts that the IDE and the stand-in forms show.
namespace Scada.Admin.App.Code
{
    public static class AppPhrases
    {
        public static string ProjectTitle { get; set; } = "{0} - SelroTor";
        public static string EmptyTitle { get; set; } = "SelroTor";
        public static string BaseNode { get; set; } = "Configuration Database";
        public static string UsersNode { get; set; } = "Users";
        public static string RolesNode { get; set; } = "Roles";
        public static string OptionsNode { get; set; } = "Application Options";
        public static string BaseReloaded { get; set; } = "The configuration database is reloaded.";
        public static string RestartNeeded { get; set; } = "Restart the application to apply the change.";
        public static string DeployNotSupported { get; set; } =
            "Deployment exchanges files and commands with the servers of remote instances; this stand-in of the Administrator does not deploy.";
        public static string RecentProjects { get; set; } = "Recent projects:";
    }

    /// <summary>A running instance that deployment addresses; named by the IDE's deployment contract only.</summary>
    public class LiveInstance
    {
    }

    /// <summary>A form that deployment changes; named by the IDE's deployment contract only.</summary>
    public interface IDeploymentForm
    {
    }
}
