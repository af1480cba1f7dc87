using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using RenderContext = DraveRa.Core.DataTransfers.RenderContext;

namespace DraveRa.Insight.Wasm.Shared
{
    /// <summary>
    /// Downloads files the backend renders, with a toast while it is made and one for the result.
    /// </summary>
    [Authorize]
    public class FileAction : ComponentBase
    {
        private ToastBox toastBox;
        private int toastKey;

        [Inject]
        protected IJSRuntime JsRuntime { get; set; }

        [Inject]
        protected IDataService DataService { get; set; }

        /// <summary>
        /// Renders the file, hands its bytes to the browser and logs the download; an empty answer
        /// counts as a failure.
        /// </summary>
        public async Task DownloadFile(RemoteFile file)
        {
            var key = ++toastKey;
            var name = string.IsNullOrWhiteSpace(file.FileName) ? file.Name : file.FileName;

            await (toastBox?.Toggle(key, name) ?? Task.CompletedTask);

            var content = await DataService.RenderFile(DataService.Mapper.Map<RenderContext>(file));
            var isSucceeded = content.Content?.Length > 0;

            if (isSucceeded)
            {
                await JsRuntime.InvokeVoidAsync(Resources.JsInteropRefs.DownloadFile, Path.GetFileName(content.FileName) ?? name, content.MediaType, content.Content);
                await DataService.InsertReportLog(name);
            }

            await (toastBox?.Toggle(key, name, isSucceeded) ?? Task.CompletedTask);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToastBox>(0);
            builder.AddComponentReferenceCapture(1, reference => toastBox = (ToastBox)reference);
            builder.CloseComponent();
        }
    }
}
