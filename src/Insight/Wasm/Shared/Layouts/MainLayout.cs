/*
 * Sits between PageLayout and RootLayout in the layout chain and wraps every page in a
 * CascadingLogger and then a CascadingContext. The context component gets two fragments: one
 * renders the page body, and the other renders a MessageBox with a progress indicator, a logout
 * option and the authorizing message. Before each render it records the routed page's type when
 * the body comes from a RouteView.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace DraveRa.Insight.Wasm.Shared.Layouts
{
    [Authorize]
    [Layout(typeof(RootLayout))]
    public class MainLayout : LayoutComponentBase
    {
        public Type PageType { get; set; }

        protected override void OnParametersSet()
        {
            // When Body's delegate target is not a RouteView, PageType keeps whatever value it
            // already had.
            if (Body?.Target is RouteView routeView)
            {
                PageType = routeView.RouteData.PageType;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingLogger>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(loggerContent =>
            {
                loggerContent.OpenComponent<CascadingContext>(2);
                loggerContent.AddAttribute(3, "ValidContext", (RenderFragment)(validContent =>
                {
                    validContent.AddContent(4, Body);
                }));
                loggerContent.AddAttribute(5, "InvalidContext", (RenderFragment)(invalidContent =>
                {
                    invalidContent.OpenComponent<MessageBox>(6);
                    invalidContent.AddAttribute(7, "IsProgressShown", true);
                    invalidContent.AddAttribute(8, "IsLogoutShown", true);
                    invalidContent.AddAttribute(9, "Text", Resources.Messages.Authorizing.Value);
                    invalidContent.CloseComponent();
                }));
                loggerContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
