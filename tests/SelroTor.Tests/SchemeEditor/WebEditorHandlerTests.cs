/*
 * Creates a temporary project with four channels, five channel types, one view and two roles, then
 * drives the scheme editor's handler for that view with the JSON messages the page would send.
 * PageProbe overrides the handler's post method, so every outgoing message is parsed and kept in
 * order for the tests to read. The handler takes its project, image assets, roles and messenger
 * from a container filled in the constructor. The tests check the startup posts, the modified mark
 * and saving, resends after table or image changes, error replies, and the view tree builder.
 */
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Messaging;
using DataBaseStorage;
using DryIoc;
using Scada.Admin.App.Code;
using Scada.Admin.Extensions;
using Scada.Admin.Extensions.ExtSchemeEditor;
using Scada.Admin.Project;
using Scada.CustomDataExt.Models;
using Scada.Data.Entities;
using SelroTor.ViewModels.Messages.ConfigDataMessages;
using XvisualCommon.Interfaces;
using XvisualCommon.Services;
using Xunit;

namespace SelroTor.Tests.SchemeEditor;

/// <summary>
/// The scheme editor's handler as FrmSchemeEditor joins it to a project's view, with the page's side played
/// by the messages it would post; what the handler posts is caught where WebView2 would take it.
/// </summary>
public sealed class WebEditorHandlerTests : IDisposable
{
    /// <summary>
    /// Passes null as the handler's second argument; Posted keeps every outgoing message in posting
    /// order.
    /// </summary>
    private sealed class PageProbe(string filePath, IContainer container) : WebEditorHandler(filePath, null, container)
    {
        public List<JsonNode> Posted { get; } = new();

        /// <summary>
        /// Payload of the latest message with that action type; Last fails if no such message was
        /// posted.
        /// </summary>
        public JsonNode Payload(string actionType) => Posted.Last(m => (string)m["actionType"] == actionType)["payload"];

        protected override void PostWebMessage(string messageJson) => Posted.Add(JsonNode.Parse(messageJson));
    }

    private readonly string dir = Directory.CreateTempSubdirectory("SchemeEditor").FullName;
    private readonly Container container = new();
    /// <summary>
    /// A private strong-reference messenger, registered in the container below, so table-update
    /// messages reach only this test's handler.
    /// </summary>
    private readonly IMessenger messenger = new StrongReferenceMessenger();
    private readonly ViewMeta view = new() { Id = Guid.NewGuid(), Name = "Pumps", Type = ViewMetaType.View };
    private readonly ScadaProject project;
    private readonly PageProbe handler;
    /// <summary>
    /// Records each IsConfigModifiedEvent argument in the order the events are raised.
    /// </summary>
    private readonly List<bool> modifiedEvents = new();
    private readonly ImageAssetsManager imageAssets = new();

    public WebEditorHandlerTests()
    {
        ScadaProject.Create("Plant", dir, null, out project, out _);
        ConfigDatabase db = project.ConfigDatabase;
        // Channel 101 has type 1, 102 type 3, 103 type 4 and 104 type 5; the channel test expects
        // types 3 and 4 to be sent as 1 and 2.
        foreach (var (num, type) in new[] { (101, 1), (102, 3), (103, 4), (104, 5) })
            db.CnlTable.AddItem(new Cnl { CnlNum = num, Name = "Cnl" + num, CnlTypeID = type, DataTypeID = 1 });
        for (int type = 1; type <= 5; type++)
            db.CnlTypeTable.AddItem(new CnlType { CnlTypeID = type, Name = "Type" + type });
        db.DataTypeTable.AddItem(new DataType { DataTypeID = 1, Name = "Double" });
        // Adding the view gives it a file in the view directory, which the tests read back through
        // FilePath.
        project.Views.Add(view);

        var dataContext = new StaticDataContext();
        dataContext.Role.AddItem(new Role { ID = 1, Name = "Administrator" });
        // Only Operator (ID 100) is expected in the role list the page receives; Administrator (ID
        // 1) is left out.
        dataContext.Role.AddItem(new Role { ID = 100, Name = "Operator" });

        container.RegisterInstance<IAdminContext>(new AppData { CurrentProject = project });
        container.RegisterInstance<IImageAssetsManager>(imageAssets);
        container.RegisterInstance(dataContext);
        container.RegisterInstance(messenger);

        // The handler is given only the view file's path, and the test expects the view's Id to be
        // found from it.
        handler = new PageProbe(Path.Combine(project.Views.ViewDir, view.FileName), container);
        handler.IsConfigModifiedEvent += (_, modified) => modifiedEvents.Add(modified);
    }

    private string FilePath => Path.Combine(project.Views.ViewDir, view.FileName);

    private void PagePosts(string actionType, string payload = null) =>
        handler.ReceiveMessage(new JsonObject { ["id"] = "1", ["actionType"] = actionType, ["payload"] = payload }.ToJsonString());

    [Fact]
    public void OpeningAView_GivesItsIdAndSendsItsSchemeWhenThePageIsReady()
    {
        Assert.Equal(view.Id.ToString(), handler.ID);

        PagePosts("OnInitComplete");

        Assert.Equal(File.ReadAllText(FilePath), (string)handler.Payload("PostSchemeConfig"));
        // A single OnInitComplete is answered by these five posts, in this order.
        Assert.Equal(["PostSchemeConfig", "PostMappings", "PostChannelList", "PostImageList", "PostRolesList"],
            handler.Posted.Select(m => (string)m["actionType"]));
        Assert.All(handler.Posted, m => Assert.Equal("Success", (string)m["messageState"]));
    }

    [Fact]
    public void ChannelsOfTypes3And4_AreSentAs1And2_AndTheirTypeNamesAreLeftOut()
    {
        PagePosts("OnInitComplete");

        // Channels 101 to 104 in order: type 1 stays 1, 3 becomes 1, 4 becomes 2 and 5 stays 5.
        // The type-name mapping has no entries for types 3 and 4.
        Assert.Equal([1, 1, 2, 5], handler.Payload("PostChannelList").AsArray().Select(c => (int)c["channelType"]));
        Assert.Equal(["1", "2", "5"], handler.Payload("PostMappings")["second"].AsObject().Select(p => p.Key));
        Assert.Equal("Operator", (string)handler.Payload("PostRolesList").AsArray().Single()["name"]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APostedScheme_MarksTheViewModifiedWhenItDiffersFromTheSavedOne(bool differs)
    {
        string saved = File.ReadAllText(FilePath);

        PagePosts("OnPostSchemeConfig", differs ? saved.Replace("Pumps", "Pumps and valves") : saved);

        Assert.Equal(differs, handler.IsConfigModified);
        // The event is raised once per post, and it carries false when the text matches the saved
        // file.
        Assert.Equal([differs], modifiedEvents);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]  // a null post is dropped: it neither empties the file nor breaks the save
    public async Task Saving_WritesTheFileAndClearsTheMark(bool thenNull)
    {
        string edited = File.ReadAllText(FilePath).Replace("Pumps", "Pumps and valves");
        PagePosts("OnPostSchemeConfig", edited);
        if (thenNull)
            PagePosts("OnPostSchemeConfig");

        await handler.SaveChangesAsync();

        Assert.Equal(edited, File.ReadAllText(FilePath));
        Assert.False(handler.IsConfigModified);
        // One true when the edit arrived, then one false when the save cleared the mark.
        Assert.Equal([true, false], modifiedEvents);
    }

    [Theory]
    [InlineData("Cnl", new[] { "PostMappings", "PostChannelList" })]
    [InlineData("Role", new[] { "PostRolesList" })]
    [InlineData("User", new string[0])]
    public void AnUpdatedTable_IsSentAgain(string tableName, string[] expected)
    {
        // No OnInitComplete comes first: a table update alone triggers the resend, and a User
        // update sends nothing.
        messenger.Send(new ConfigDatabaseUpdateMessage(tableName));

        Assert.Equal(expected, handler.Posted.Select(m => (string)m["actionType"]));
    }

    [Fact]
    public void ChangedImages_AreSentAgain()
    {
        File.WriteAllBytes(Path.Combine(dir, "pump.png"), []);

        // Starting the watch on a folder that holds a PNG posts the image list, with paths under
        // images/.
        imageAssets.StartWatch(dir);

        Assert.Equal(["images/pump.png"], handler.Payload("PostImageList").AsArray().Select(n => (string)n));
    }

    [Fact]
    public void AnUnknownAction_IsAnsweredWithAnError()
    {
        PagePosts("OnDeleteEverything");

        JsonNode answer = handler.Posted.Single();
        Assert.Equal("Error", (string)answer["actionType"]);
        Assert.Equal("Error", (string)answer["messageState"]);
    }

    [Fact]
    public void TheViewTree_NestsViewsInTheirFolders_AndAViewsDocumentIsItsFile()
    {
        var folder = new ViewMeta { Id = Guid.NewGuid(), Name = "Area", Type = ViewMetaType.Folder };
        var tank = new ViewMeta { Id = Guid.NewGuid(), Name = "Tank", Type = ViewMetaType.View, ParentId = folder.Id };
        project.Views.Add(folder);
        project.Views.Add(tank);
        var builder = new ViewBuilder();

        // Top-level nodes follow the order the views were added, Pumps from the constructor then
        // Area, and Tank nests under Area through its ParentId.
        var tree = builder.BuildTree(project.Views.ConfigFile);

        Assert.Equal(["Pumps", "Area"], tree.Select(n => n.Name));
        Assert.Equal("Tank", tree[1].Children.Single().Name);
        Assert.Equal(File.ReadAllText(Path.Combine(project.Views.ViewDir, tank.FileName)),
            builder.GetView(tank.Id, project.Views.ViewDir).Json);
    }

    public void Dispose()
    {
        // The handler and the watcher are stopped before the folder they use is deleted.
        handler.Dispose();
        imageAssets.StopWatch();
        Directory.Delete(dir, true);
    }
}
