/*
 * Backs a user settings page whose optional route id chooses whose filters appear, defaulting to
 * the signed-in user's contact. Two filter grids share one selected category, set by tab selection
 * and by each filter change. Both after-change handlers end in UpdateFilterCategory, which saves
 * the category to the profile only for the user's own contact.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using static DraveRa.Insight.Wasm.Resources;
using DraveRa.Core;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Utility;
using DraveRa.Insight.Wasm.Shared.Layouts;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

namespace DraveRa.Insight.Wasm.Pages.User;

[Authorize]
[Layout(typeof(PageLayout))]
[Route("/settings/{id?}")]
public partial class Settings
{
    #region Members
    /*===============Fields===============*/
    private string contactId = string.Empty;
    private string pageHeader = string.Empty;

    private int categorySelected;

    private SfGrid<UserFilter> companyTable;
    private SfGrid<UserFilter> categoryTable;

    #endregion

    #region Functions

    protected override void OnInitialized()
    {
        // Back route and header are saved before base.OnInitialized and restored after it, so the
        // values set before navigating here survive; pageHeader keeps the header for
        // OnParametersSet.
        var backRoute = ViewService.BackRoute;
        pageHeader = ViewService.PageHeader;
        base.OnInitialized();
        ViewService.BackRoute = backRoute;
        ViewService.PageHeader = pageHeader;
    }

    protected override void OnParametersSet()
    {
        // With no id, the back route and header are cleared; with an id, the header becomes the
        // settings label formatted with the previous header.
        ViewService.BackRoute = string.IsNullOrWhiteSpace(Id) ? string.Empty : ViewService.BackRoute;
        ViewService.PageHeader = string.IsNullOrWhiteSpace(Id) ? string.Empty : Labels.HeaderSettings.Value.TryFormat(pageHeader);
        contactId = string.IsNullOrWhiteSpace(Id) ? PageContext.UserProfile.ContactId : Id;
        // The starting tab is the saved profile group, or Company when none is available.
        categorySelected = PageContext?.UserProfile.FilterGroup ?? (int)FilterGroup.Company;
    }

    private void OnTabSelected(SelectEventArgs args)
    {
        categorySelected = args.SelectedIndex;
    }

    private async Task OnSearchChanged(SfGrid<UserFilter> sender, ChangedEventArgs args)
    {
        // A null sender makes this a no-op by awaiting a completed task.
        await (sender?.SearchAsync(args.Value) ?? Task.CompletedTask);
    }

    private async Task OnGridLoaded()
    {
        await JsRuntime.InvokeVoidAsync("WasmUiHelper.bottomToolbar");
    }

    private async Task OnFilterChangingAll(SfGrid<UserFilter> sender, UserFilter value)
    {
        // The grid searches a single space before the change, and its search is cleared
        // afterwards.
        await (sender?.SearchAsync(" ") ?? Task.CompletedTask);
    }

    private async Task OnFilterChangedAll(SfGrid<UserFilter> sender, UserFilter value)
    {
        await (sender?.SearchAsync(string.Empty) ?? Task.CompletedTask);
        UpdateFilterCategory((int)value.Group);
    }

    private async Task OnFilterChangingValue(SfGrid<UserFilter> sender, UserFilter value)
    {
        await (sender?.ShowSpinnerAsync() ?? Task.CompletedTask);
    }

    private async Task OnFilterChangedValue(SfGrid<UserFilter> sender, UserFilter value)
    {
        await (sender?.HideSpinnerAsync() ?? Task.CompletedTask);
        UpdateFilterCategory((int)value.Group);
    }

    private void UpdateFilterCategory(int category)
    {
        categorySelected = category;

        // The case-insensitive contact match means viewing another contact changes only the tab,
        // never the saved group.
        if (PageContext is not null && contactId.Equals(PageContext.UserProfile.ContactId, StringComparison.OrdinalIgnoreCase))
        {
            PageContext.UserProfile.FilterGroup = category;
        }
    }

    #endregion
}
