/*
 * Loads one story by Id each time parameters are set, mapping the transfer object to the Story
 * model. After every render it passes the story's Id and Excerpt to a JavaScript helper. Relevancy
 * feedback is stored first, then the story is reloaded and re-rendered, and the parent is notified
 * through StoryChanged. Showing a story opens its link through a JavaScript helper.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DraveRa.Core.Services.Insight;
using Dashboard = DraveRa.Core.Models.Insight.Dashboard;
using Story = DraveRa.Core.Models.Insight.Story;

namespace DraveRa.Insight.Wasm.Shared
{
  [Authorize]
  public partial class StoryAction : ComponentBase
  {
    #region Fields
    /// <summary>
    /// Starts as an empty Story, which is what a render sees before the first load finishes.
    /// </summary>
    private Story story = new();
    #endregion

    #region Properties
    [Parameter]
    public string Id { get; set; } = string.Empty;

    [Inject]
    private IDataService DataService { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public Dashboard Dashboard { get; set; }

    [Parameter] 
    public EventCallback<Story> StoryChanged { get; set; }
    #endregion

    #region Methods
    #region Lifecycle Methods
    protected override async Task OnParametersSetAsync()
    {
      #region Behavior
      IMapper mapper = DataService.Mapper;
      DraveRa.Core.DataTransfers.Story content = await DataService.GetStoryById(Id);
      story = mapper.Map<Story>(content);
      #endregion
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
      #region Behavior
      if (story != null)
      {
        // Runs after every render, not only the first, so each reloaded story is pushed to the
        // page.
        await JsRuntime.InvokeVoidAsync("WasmUiHelper.updateContent", story.Id, story.Excerpt);
      }
      #endregion
    }

    #region Event handling
    private async Task OnStoryRelevancy(bool isRelevant)
    {
      await DataService.InsertStoryFeedback(Id, isRelevant);

      IMapper mapper = DataService.Mapper;
      DraveRa.Core.DataTransfers.Story content = await DataService.GetStoryById(Id);
      story = mapper.Map<Story>(content);
      // Triggers a re-render before the parent callback is awaited.
      StateHasChanged();

      await StoryChanged.InvokeAsync(story);
    }

    private async Task OnStoryShown(Story story)
    {
      #region Behavior
      // The parameter shadows the field, so this check applies to the story passed in, not the
      // loaded one.
      if (story == null) { return; }

      await JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", story.Link);
      #endregion
    }
    #endregion
    #endregion
    #endregion
  }
}
