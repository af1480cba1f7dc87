/*
 * Declares token-based contact operations: CreateContact returns a string, while PostponeContact
 * also takes company and referrer details and returns nothing.
 */
using System.Threading.Tasks;

namespace DraveRa.Core.Services.Insight
{
    public interface ITokenService
    {
        Task<string> CreateContact(string token, string firstName, string lastName, string data);
        Task PostponeContact(string token, string firstName, string lastName, string companyName, string referencedBy, string data);
    }
}
