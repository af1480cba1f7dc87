/*
 * Main menu for signed-in users that records training and upgrade clicks through the data service,
 * then opens the training link or goes to the upgrade page, and starts sign-out. The cascading
 * page context supplies the user profile whose training resource id and link are used.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Navigations;
using DraveRa.Core.Services.Insight;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Shared
{
    /// <summary>
    /// App Main menu
    /// </summary>
    [Authorize]
    public partial class MainMenu : ComponentBase
    {
        #region Components

        [Inject]
        IDataService DataService { get; set; }

        [Inject]
        IJSRuntime JsRuntime { get; set; }

        [Inject]
        NavigationManager Navigation { get; set; }

        [Inject]
        SignOutSessionStateManager SignOutManager { get; set; }

        #endregion

        #region Parameter Methods

        [CascadingParameter]
        CascadingContext PageContext { get; set; }

        #endregion

        #region UI Control Methods

        private void OnMenuToggled()
        {
            isOpened = !isOpened;
        }

        private async Task OnTrainingClicked()
        {
            // The log insert is awaited first, so the link opens only after it completes, and a
            // failed insert stops the link from opening.
            await this.DataService.InsertResourceLog(this.PageContext.UserProfile.TrainingResourceId);
            await this.JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", this.PageContext.UserProfile.TrainingResourceLink);
        }

        private async Task OnUpgradeClicked()
        {
            await this.DataService.InsertUpgradeLog();
            this.Navigation.NavigateTo("/upgrade");
        }

        private async Task OnLogoutStarted()
        {
            // Sign-out state is stored before navigating so the logout route sees a sign-out
            // started by the app.
            await this.SignOutManager.SetSignOutState();
            this.Navigation.NavigateTo("authentication/logout");
        }

        #endregion

    }
}
