/*
 * Serves a Syncfusion data manager with contacts from IDataService, mapping between the service's
 * data and the Contact model. A read fetches every row when the search text changes, when no count
 * is held yet, or when sorting is requested, and then sorts and pages locally. Otherwise the
 * service pages by Skip and Take, and the stored count is reused. Inserts stamp the adaptor's
 * IsInternal and CompanyId onto the row, and the adaptor cascades itself to its child content.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DraveRa.Core.Models.Insight;
using DraveRa.Core.Services.Insight;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace DraveRa.Insight.Wasm.Shared.Adaptors
{
    [Authorize]
    public class ContactAdaptor : DataAdaptor<IDataService>
    {
        [Parameter, JsonIgnore]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public bool IsInternal { get; set; } = true;

        [Parameter]
        public string CompanyId { get; set; } = string.Empty;

        [Parameter]
        public bool DoValidateDomain { get; set; } = true;

        [Parameter]
        public IEnumerable<Domain> ValidDomains { get; set; } = Enumerable.Empty<Domain>();

        /// <summary>
        /// Search text of the last unpaged read, compared case-insensitively to decide whether the
        /// total must be fetched again.
        /// </summary>
        private string filters = string.Empty;
        /// <summary>
        /// Total row count from the last unpaged read; it stays null until the first read, which
        /// forces that read to be unpaged.
        /// </summary>
        private int? count;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Copied onto Contact during initialization, before any read or edit the grid sends.
            Contact.DoValidateDomain = DoValidateDomain;
            Contact.ValidDomains = ValidDomains;
        }

        public override async Task<object> ReadAsync(DataManagerRequest request, string key = null)
        {
            var last = string.Empty;
            // Only the first search entry's Key is used; with no search entries the text stays
            // empty.
            if (request.Search != null && request.Search?.Count > 0) last = request.Search?.First().Key;

            // On the first read, count is null, so reset is true even when filters and last are
            // both empty; later, a search for "ann" after an empty search makes filters differ, so
            // reset is true again.
            var reset = !filters.Equals(last, System.StringComparison.InvariantCultureIgnoreCase) || !count.HasValue;
            // Sorting needs every row too, so a sorted read is also unpaged.
            var isSorted = (request.Sorted?.Count ?? 0) > 0;

            var mapper = Service.Mapper;
            // Passing null for Skip and Take asks for the unpaged result; otherwise the service
            // returns just the requested page.
            var data = await Service.GetContact(
                IsInternal,
                last,
                reset || isSorted ? null : request.Skip,
                reset || isSorted ? null : request.Take
            );
            var mapped = mapper.Map<IEnumerable<Contact>>(data);

            if (reset)
            {
                filters = last;
                // The count is taken from the full list, before the page cut below.
                count = mapped!.Count();
            }

            // Sorting runs on the unpaged result, so it orders rows across all pages.
            if (isSorted)
                mapped = DataOperations.PerformSorting(mapped, request.Sorted);

            // An unpaged result is cut to the requested page here.
            if ((reset || isSorted) && request.Take > 0)
                mapped = mapped.Skip(request.Skip).Take(request.Take);

            // Count is set by the time this runs, because the first read always resets and fills
            // it; e.g. with Skip 20, Take 10 and a 57-row unpaged result, rows 21 to 30 are
            // returned while Count stays 57.
            return request.RequiresCounts
                ? new DataResult { Result = mapped, Count = count!.Value }
                : mapped;
        } //ReadAsync

        public override async Task<object> InsertAsync(DataManager dataManager, object value, string key)
        {
            // Only Contact values reach the service; any other value is returned unchanged.
            if (value is Contact item)
            {
                // IsInternal and CompanyId come from the adaptor and overwrite whatever the new
                // row held.
                item.IsInternal = IsInternal;
                item.CompanyId = CompanyId;

                var mapped = Service.Mapper.Map<DraveRa.Core.DataTransfers.Contact>(item);
                await Service.InsertContact(mapped);
            }
            return value;
        } //InsertAsync

        public override async Task<object> UpdateAsync(DataManager dataManager, object value, string keyField, string key)
        {
            if (value is Contact item)
            {
                var mapped = Service.Mapper.Map<DraveRa.Core.DataTransfers.Contact>(item);
                await Service.UpdateContact(mapped);
            }
            return value;
        } //UpdateAsync

        public override async Task<object> RemoveAsync(DataManager dataManager, object value, string keyField, string key)
        {
            // The key arrives as a string id; a blank or non-string value skips the delete.
            if (value is string item && !string.IsNullOrWhiteSpace(item))
                await Service.DeleteContact(item);
            return value;
        } //RemoveAsync

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Cascades this adaptor to ChildContent so nested components can receive it, with 0 to
            // 3 as fixed render-tree sequence numbers.
            builder.OpenComponent<CascadingValue<ContactAdaptor>>(0);
            builder.AddAttribute(1, nameof(CascadingValue<ContactAdaptor>.Value), this);
            builder.AddAttribute(2, nameof(CascadingValue<ContactAdaptor>.ChildContent), (RenderFragment)(content => content.AddContent(3, ChildContent)));
            builder.CloseComponent();
        } //BuildRenderTree

    } //ContactAdaptor
} //DraveRa.Insight.Wasm.Shared.Adaptors
