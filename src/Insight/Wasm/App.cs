/*
 * Root component that builds its render tree by hand. It wraps the router in cascading
 * authentication state, so every page and every authorization view below it can read the current
 * user. Matched routes go through authorization and use RootLayout by default. Users who are not
 * signed in are redirected to RedirectToRoot. Signed-in users who are denied, and unknown routes,
 * get a message box inside RootLayout. Sequence numbers are fixed per call site so the diff can
 * match frames between renders, and they must not be reused within one builder.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using static DraveRa.Insight.Wasm.Resources;
using DraveRa.Insight.Wasm.Shared;
using DraveRa.Insight.Wasm.Shared.Layouts;

namespace DraveRa.Insight.Wasm
{
    [Authorize]
    public class App : ComponentBase
    {
        #region Methods

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingAuthenticationState>(0);
            // The method group is cast to RenderFragment, so the Router is rendered as child
            // content inside the cascading state.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderRouter);
            builder.CloseComponent();
        }

        private void RenderRouter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(2);
            // Routable components are discovered in the assembly that holds Startup.
            builder.AddAttribute(3, "AppAssembly", typeof(Startup).Assembly);
            builder.AddAttribute(4, "Found", (RenderFragment<RouteData>)RenderFound);
            // The sequence numbers follow the nesting order of the equivalent markup, so the
            // NotFound branch uses 24 after the Found branch's 5–23.
            builder.AddAttribute(24, "NotFound", (RenderFragment)RenderNotFound);
            builder.CloseComponent();
        }

        /// <summary>
        /// A new fragment is built for each RouteData the router matches.
        /// </summary>
        private RenderFragment RenderFound(RouteData routeData) => builder =>
        {
            builder.OpenComponent<AuthorizeRouteView>(5);
            builder.AddAttribute(6, "RouteData", routeData);
            builder.AddAttribute(7, "DefaultLayout", typeof(RootLayout));
            builder.AddAttribute(8, "NotAuthorized", (RenderFragment<AuthenticationState>)RenderNotAuthorized);
            builder.AddAttribute(16, "Authorizing", (RenderFragment)RenderAuthorizing);
            builder.CloseComponent();

            // After each navigation, focus moves to the first h1 of the new page.
            builder.OpenComponent<FocusOnNavigate>(21);
            builder.AddAttribute(22, "RouteData", routeData);
            builder.AddAttribute(23, "Selector", "h1");
            builder.CloseComponent();
        };

        private RenderFragment RenderNotAuthorized(AuthenticationState context) => builder =>
        {
            // If the context, user or identity is null, the user counts as not signed in. An
            // anonymous visitor is redirected, and the early return keeps the message box from
            // also rendering.
            if (context?.User?.Identity?.IsAuthenticated != true)
            {
                builder.OpenComponent<RedirectToRoot>(9);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<LayoutView>(10);
            builder.AddAttribute(11, "Layout", typeof(RootLayout));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MessageBox>(13);
                content.AddAttribute(14, "IsActionShown", true);
                content.AddAttribute(15, "Text", Messages.NotAuthorized.Value);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Shown while the authentication state is still resolving, with a progress indicator
        /// instead of an action.
        /// </summary>
        private void RenderAuthorizing(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MessageBox>(17);
            builder.AddAttribute(18, "IsProgressShown", true);
            builder.AddAttribute(19, "Text", Messages.Authorizing.Value);
            builder.CloseComponent();
        }

        private void RenderNotFound(RenderTreeBuilder builder)
        {
            // The page title only reaches the document head through the HeadOutlet that Startup
            // mounts.
            builder.OpenComponent<PageTitle>(25);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(27, Labels.NotFound.Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<LayoutView>(29);
            builder.AddAttribute(30, "Layout", typeof(RootLayout));
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MessageBox>(32);
                content.AddAttribute(33, "IsActionShown", true);
                content.AddAttribute(34, "Text", Messages.NotFound.Value);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion Methods
    }
}
