/*
 * Exercises the news page through AppHost. News opens it for a user and waits until the spotlight
 * list and both grids each show a known story, because they load separately; Grid reads the text
 * of the grid at the given index. The feedback tests act through the page and also talk straight
 * to the data service with Data(user). They then read story Recall back to check the stored choice
 * and its counts.
 */
using System.Net.Http.Json;
using Bunit;
using DT = DraveRa.Core.DataTransfers;

namespace DraveRa.Insight.Tests;

/// <summary>
/// The news page: the three story lists in their date windows, search, relevance feedback and links.
/// </summary>
public class NewsTests : AppHost
{
    /// <summary>
    /// The id of the story the feedback tests vote on.
    /// </summary>
    private const string Recall = "70000000-0000-4000-8000-000000000011";

    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private IRenderedComponent<Wasm.App> News(string userId = Full)
    {
        var app = Open("news", userId);
        // The spotlight list and the two grids load apart.
        app.WaitForAssertion(() => Assert.All(new[] { "Terminals clear", "Acme Components recalls", "Dock workers" }, v => Assert.Contains(v, app.Markup)), Wait);
        return app;
    }

    /// <summary>
    /// Index 0 is the first grid and index 1 the second.
    /// </summary>
    private static string Grid(IRenderedComponent<Wasm.App> app, int index) => app.FindAll(".e-grid")[index].TextContent;

    [Fact]
    public void A_user_without_the_crises_feature_is_not_granted()
    {
        var app = Open("news", QuickStart);
        app.WaitForAssertion(() => Assert.Contains("ACCESS NOT GRANTED", app.Markup), Wait);
        Assert.Contains("This feature is not available.", app.Markup);
        Assert.Empty(app.FindAll(".e-grid"));
    }

    [Fact]
    public void Each_list_shows_its_groups_stories_of_the_date_window()
    {
        var app = News();

        // The spotlight shows only stories within its date window.
        var spotlight = app.Find(".e-listview").TextContent;
        Assert.Contains("A fire at a wafer plant", spotlight);
        Assert.DoesNotContain("last winter", spotlight);
        Assert.Contains("Northwind Metals opens a second plant", Grid(app, 0));
        Assert.DoesNotContain("settles labour dispute", Grid(app, 0));
        Assert.DoesNotContain("Dock workers", Grid(app, 0));
        Assert.Contains("Rail freight delays ease", Grid(app, 1));
        Assert.DoesNotContain("Ransomware", Grid(app, 1));
    }

    [Fact]
    public void The_search_box_narrows_its_grid_by_title()
    {
        var app = News();

        // The second text box filters only the second grid, and an upper-case query still finds
        // "strike".
        app.FindAll("input.e-textbox")[1].Change("STRIKE");

        app.WaitForAssertion(() => Assert.DoesNotContain("Rail freight", Grid(app, 1)), Wait);
        Assert.Contains("Dock workers' union calls strike", Grid(app, 1));
        Assert.Contains("Northwind Metals", Grid(app, 0));
    }

    [Fact]
    public async Task Feedback_is_stored_and_the_story_read_again_shows_the_choice_and_counts()
    {
        var app = News();

        // Hovering the first row's tooltip shows the feedback buttons; the second button marks the
        // story irrelevant.
        app.Find(".e-grid .e-tooltip").MouseEnter();
        app.WaitForElement(".e-tooltip-wrap .buttons", Wait);
        app.FindAll(".e-tooltip-wrap .buttons > div")[1].Click();

        // The row is replaced by the story read again: an irrelevant one is tinted.
        app.WaitForAssertion(() => Assert.Contains("10;", app.Find(".e-grid tbody tr").GetElementsByTagName("td")[1].GetAttribute("style")), Wait);
        Assert.Contains("active", app.Find(".e-tooltip-wrap .bad-icon").ClassName);
        // The irrelevant button shows the new count.
        Assert.Contains("(2)", app.FindAll(".e-tooltip-wrap .buttons > div")[1].TextContent);
        var story = await Data(Full).GetFromJsonAsync<DT.Story>($"tables/Story/{Recall}");
        // The stored story holds this user's choice, false, with two irrelevant and two relevant
        // votes.
        Assert.Equal((false, 2, 2), (story.IsRelevant, story.IrrelevantCount, story.RelevantCount));
    }

    [Fact]
    public async Task A_second_vote_replaces_the_first_and_others_see_only_the_counts()
    {
        await Data(Full).PostAsJsonAsync("tables/StoryFeedback", new DT.StoryFeedback { EventId = Recall, IsRelevant = false });
        // The same user votes again, the opposite way.
        await Data(Full).PostAsJsonAsync("tables/StoryFeedback", new DT.StoryFeedback { EventId = Recall, IsRelevant = true });

        var mine = await Data(Full).GetFromJsonAsync<DT.Story>($"tables/Story/{Recall}");
        var theirs = await Data(Manager).GetFromJsonAsync<DT.Story>($"tables/Story/{Recall}");
        // Only the latest vote counts for this user.
        Assert.Equal((true, 3, 1), (mine.IsRelevant, mine.RelevantCount, mine.IrrelevantCount));
        // Another user sees the same total but no choice of their own.
        Assert.Equal((null, 3), (theirs.IsRelevant, theirs.RelevantCount));
    }

    [Fact]
    public void Opening_a_story_opens_its_link()
    {
        var app = News();

        // The grid row's link is opened first, then the spotlight's, and the links are expected in
        // that order.
        app.FindAll(".e-grid .item-action").First(e => e.TextContent.Contains("Rail freight")).Click();
        app.Find(".e-listview .item-action").Click();

        app.WaitForAssertion(() => Assert.Equal(
            ["https://news.example/rail-freight-delays-ease-across-europe", "https://news.example/port-of-rotterdam-back-to-full-strength"],
            JSInterop.Invocations["WasmUiHelper.openLink"].Select(v => v.Arguments[0])), Wait);
    }
}
