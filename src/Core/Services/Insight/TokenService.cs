/*
 * Sends signup contact requests to the backend over the injected HttpClient, and each call sets
 * the api-token header first. CreateContact asks for a user to be created and returns the reply
 * body as UTF-8 text, or an empty string when no content comes back. PostponeContact also sends
 * the company and referrer, does not create a user and discards the reply.
 */
using DraveRa.Core.DataTransfers;
using System.Text.Json;
using System.Text;
using System.Net.Http.Json;

namespace DraveRa.Core.Services.Insight; 

public class TokenService : BaseBackendService, ITokenService {

  public TokenService(HttpClient client): base(client) {}

  public async Task<string> CreateContact(string token, string firstName, string lastName, string data) {
    PrepareRequest(token);
    ContactRequest req = new() {FirstName = firstName, LastName = lastName, DoCreateUser = true}; 
    // The caller's data string travels as UTF-8 bytes in Version.
    req.Version = Encoding.UTF8.GetBytes(data);
    HttpContent? res = await PlaceBackendRequest("signup/request", req, "");
    return (res==null)? string.Empty: Encoding.UTF8.GetString(res.ReadAsByteArrayAsync().Result);
  }

  public async Task PostponeContact(string token, string firstName, string lastName, string companyName, string referencedBy, string data) {
    PrepareRequest(token);
    ContactRequest req = new() {CompanyName = companyName, ReferencedBy = referencedBy, FirstName = firstName, LastName = lastName, DoCreateUser = false}; 
    req.Version = Encoding.UTF8.GetBytes(data);
    _ = await PlaceBackendRequest("signup/postpone", req, "");
  }

  /// <summary>
  /// Sets the api-token of the client's default headers, replacing the one of an earlier call.
  /// </summary>
  private void PrepareRequest(string token) {
    // Removing first matters because Add on an existing header name would append a second token
    // value.
    client.DefaultRequestHeaders.Remove("api-token");
    client.DefaultRequestHeaders.Add("api-token", token);
  }
}
