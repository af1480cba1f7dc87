/*
 * Renders a story as a card: its image, a description line and its creation label, sized from the
 * dashboard's title and value font sizes. When the story is defined, the description becomes a
 * clickable span. A click passes the story to a JavaScript helper that opens its link; otherwise
 * the description is plain text. Story starts as an empty instance, so the card can render before
 * a parent supplies one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using DraveRa.Core.Models.Insight;

namespace DraveRa.Insight.Wasm.Shared
{
    [Authorize]
    public class StorySpotlight : ComponentBase
    {
        #region Parameter(s)
        [Parameter]
        public Story Story { get; set; } = new();

        [Parameter]
        public Dashboard Dashboard { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        #endregion


        #region Events 
        /// <summary>
        /// Returns early for a null story; otherwise hands story.Link to the WasmUiHelper.openLink
        /// function through JS interop.
        /// </summary>
        private async Task OnStoryShown(Story story)
        {
            if (story == null)
                return;

            await JsRuntime.InvokeVoidAsync("WasmUiHelper.openLink", story.Link);
        }
        #endregion Events

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "alt", Story.Title);
            builder.AddAttribute(4, "src", Story.ImageLink);
            builder.CloseElement();

            builder.AddMarkupContent(5, "\r\n    ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "content");
            // A null Story is treated like an undefined one and falls to the plain-text branch.
            if (Story?.IsDefined ?? false)
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "item-action");
                // With a TitleSize of 1.2em, this produces "font-size:1.2em;".
                builder.AddAttribute(10, "style", $"font-size:{Dashboard.TitleSize};");
                builder.AddAttribute(11, "title", Resources.Labels.OpenArticle);
                // The lambda reads the Story property when the click happens, so it opens
                // whichever story the parameter holds at that moment.
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnStoryShown(Story)));
                builder.AddContent(13, Story.Description);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "style", $"font-size:{Dashboard.TitleSize};");
                builder.AddContent(16, Story?.Description);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(17, "\r\n    ");

            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "style", $"font-size:{Dashboard.ValueSize};font-weight:600;");
            builder.AddContent(20, Story?.CreatedOnLabel);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
