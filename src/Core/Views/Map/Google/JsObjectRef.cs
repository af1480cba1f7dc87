using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace DraveRa.Core.Views.Map.Google;

/// <summary>
/// A script object that the app's bridge, the global MapsObjectManager, keeps under this Guid.
/// Arguments travel as JSON without their nulls; other bridge objects travel as
/// {mapsObject: guid} and enum values as {mapsConstant: "Type.NAME"}, which the bridge resolves.
/// </summary>
public abstract class JsObjectRef
{
    private static readonly JsonSerializerOptions options = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new BridgeConverter() }
    };

    public Guid Guid { get; } = Guid.NewGuid();

    public IJSRuntime JsRuntime { get; internal set; } = default!;

    protected static async Task<T> CreateAsync<T>(IJSRuntime js, string type, params object?[] args) where T : JsObjectRef, new()
    {
        var value = new T { JsRuntime = js };
        await js.InvokeVoidAsync("MapsObjectManager.create", [value.Guid, type, .. Args(args)]);
        return value;
    }

    /// <summary>Element references go as they are, so the script receives the element itself.</summary>
    internal static object?[] Args(IEnumerable<object?> args) =>
        args.Select(a => a is null or ElementReference ? a : JsonSerializer.SerializeToElement(a, a.GetType(), options)).ToArray();

    /// <summary>Calls a function of the bridge with this object's Guid first.</summary>
    protected Task Call(string function, params object?[] args) =>
        JsRuntime.InvokeVoidAsync("MapsObjectManager." + function, [Guid, .. Args(args)]).AsTask();

    protected Task<T> Call<T>(string function, params object?[] args) =>
        JsRuntime.InvokeAsync<T>("MapsObjectManager." + function, [Guid, .. Args(args)]).AsTask();

    /// <summary>Calls a method of the script object.</summary>
    protected Task Invoke(string method, params object?[] args) => Call("invoke", [method, .. args]);

    protected Task<T> Invoke<T>(string method, params object?[] args) => Call<T>("invoke", [method, .. args]);

    public Task AddListener(string name, Func<Task> handler) => Listen(JsRuntime, [Guid], name, (_, _) => handler());

    public Task AddListener<TEvent>(string name, Func<TEvent, Task> handler) =>
        Listen(JsRuntime, [Guid], name, (_, e) => handler(e.Deserialize<TEvent>(options)!));

    internal static T Read<T>(JsonElement e) => e.Deserialize<T>(options)!;

    /// <summary>One callback serves the event of every object named.</summary>
    internal static Task Listen(IJSRuntime js, IEnumerable<Guid> guids, string name, Func<Guid, JsonElement, Task> handler) =>
        js.InvokeVoidAsync("MapsObjectManager.listen", guids, name, DotNetObjectReference.Create(new JsCallback(handler))).AsTask();

    private sealed class BridgeConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type type) => type.IsEnum || typeof(JsObjectRef).IsAssignableFrom(type);

        public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
            (JsonConverter)Activator.CreateInstance(typeof(Writer<>).MakeGenericType(type))!;

        private sealed class Writer<T> : JsonConverter<T>
        {
            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => throw new NotSupportedException();

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                if (value is JsObjectRef shape) writer.WriteString("mapsObject", shape.Guid);
                else writer.WriteString("mapsConstant", $"{typeof(T).Name}.{JsonNamingPolicy.SnakeCaseUpper.ConvertName(value!.ToString()!)}");
                writer.WriteEndObject();
            }
        }
    }
}

/// <summary>Receives the events of bridge objects: the source object's Guid and the event as JSON.</summary>
public sealed class JsCallback(Func<Guid, JsonElement, Task> handler)
{
    [JSInvokable]
    public Task Invoke(Guid source, JsonElement e) => handler(source, e);
}
