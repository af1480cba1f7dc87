/*
 * Shows download progress and outcome notices in a single Syncfusion toast host, centered at the
 * top of the mainPage element. Callers pass the same key twice. The first call, with no outcome,
 * shows an info toast. The second, with true or false, hides that toast and shows a success or
 * error toast that closes after five seconds. The toast instance is captured during rendering, so
 * Toggle works only after the first render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Notifications;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Shared
{
    [Authorize]
    public class ToastBox : ComponentBase
    {
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree; null until the component has
        /// rendered.
        /// </summary>
        private SfToast toastBox;

        public async Task Toggle(int key, string fileName, bool? isSucceeded = null)
        {
            string category = "e-toast-info";
            string icon = "e-info";
            string message = string.Format(Resources.Messages.DownloadingFile.Value, fileName);
            // Stays 0 for the pending notice; Syncfusion treats a zero timeout as no automatic
            // dismissal.
            int timeout = 0;

            if (isSucceeded != null)
            {
                category = (bool)isSucceeded ? "e-toast-success" : "e-toast-danger";
                icon = (bool)isSucceeded ? "e-success" : "e-error";
                message = string.Format((bool)isSucceeded ?
                    Resources.Messages.DownloadSuccess.Value : Resources.Messages.DownloadError.Value, fileName);
                timeout = 5000;

                // Hiding by key removes the pending info toast, so the outcome toast replaces it
                // rather than being added below it.
                await toastBox.HideAsync(key);
            }

            await toastBox.ShowAsync(new ToastModel
            {
                Key = key,
                CssClass = category,
                Content = message,
                Icon = icon,
                ShowCloseButton = true,
                Timeout = timeout,
                Width = "700px"
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfToast>(0);
            builder.AddAttribute(1, "Target", "#mainPage");
            // With false, new toasts are added below older ones.
            builder.AddAttribute(2, "NewestOnTop", false);
            builder.AddAttribute(3, "ShowProgressBar", false);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(toastContent =>
            {
                toastContent.OpenComponent<ToastPosition>(5);
                toastContent.AddAttribute(6, "X", "Center");
                toastContent.AddAttribute(7, "Y", "Top");
                toastContent.CloseComponent();

                toastContent.AddMarkupContent(8, "\r\n    ");

                toastContent.OpenComponent<ToastAnimationSettings>(9);
                toastContent.AddAttribute(10, "ChildContent", (RenderFragment)(animationContent =>
                {
                    animationContent.OpenComponent<ToastShowAnimationSettings>(11);
                    animationContent.AddAttribute(12, "Effect", ToastEffect.SlideBottomIn);
                    animationContent.CloseComponent();

                    animationContent.AddMarkupContent(13, "\r\n        ");

                    animationContent.OpenComponent<ToastHideAnimationSettings>(14);
                    animationContent.AddAttribute(15, "Effect", ToastEffect.FadeZoomOut);
                    animationContent.CloseComponent();
                }));
                toastContent.CloseComponent();
            }));
            // Stores the rendered SfToast so that Toggle can call ShowAsync and HideAsync on it.
            builder.AddComponentReferenceCapture(16, reference => toastBox = (SfToast)reference);
            builder.CloseComponent();
        }
    }
}
