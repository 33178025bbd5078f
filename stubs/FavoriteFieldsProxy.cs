/*
 * Stand-in for the favourite fields service client (Talrotro.Api.FavoriteFieldsProxyService): the
 * request and response types the tool sends and reads, the proxy interface, its factory and its
 * exception. The factory hands out FavoriteFieldsService, a small working replacement that keeps
 * each user's lists in a file (in the folder that the FAVORITES_DIR environment variable names,
 * else in the user's application data folder).
 */
namespace Talrotro.Api.FavoriteFieldsProxyService
{
    using System;

    public class FieldInfo
    {
        public string mnemonic { get; set; }
        public string description { get; set; }
        public string calcrtId { get; set; }
    }

    public class ErrorInfo
    {
        public string code { get; set; }
        public string description { get; set; }
    }

    public class Request
    {
        public object Item { get; set; }
    }

    public class Response
    {
        public object Item { get; set; }
    }

    public class CreateFieldListRequest
    {
        public string name { get; set; }
        public FieldInfo[] fields { get; set; }
    }

    public class UpdateFieldListRequest
    {
        public string name { get; set; }
        public FieldInfo[] fields { get; set; }
        public string listIdentifier { get; set; }
    }

    public class DeleteFieldListRequest
    {
        public string listIdentifier { get; set; }
    }

    public class FieldListsByUserRequest
    {
    }

    public class FieldListSummary
    {
        public string name { get; set; }
        public string listIdentifier { get; set; }
    }

    public class FieldListSummaries
    {
        public FieldListSummary[] fieldList { get; set; }
    }

    public class FieldListsByUserResponse
    {
        /// <summary>FieldListSummaries or ErrorInfo.</summary>
        public object Item { get; set; }
    }

    public class FieldListRequest
    {
        public string listIdentifier { get; set; }
        public bool languageSpecified { get; set; }
        public int language { get; set; }
    }

    public class FieldListDetail
    {
        public string name { get; set; }
        public FieldInfo[] fields { get; set; }
    }

    public class FieldListResponse
    {
        /// <summary>FieldListDetail or ErrorInfo.</summary>
        public object Item { get; set; }
    }

    public class FavoriteFieldsProxyException : Exception
    {
        public FavoriteFieldsProxyException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public interface IFavoriteFieldsServiceProxy : IDisposable
    {
        IAsyncResult BeginRequest(Request request, AsyncCallback callback, object asyncState);
        Response EndRequest(IAsyncResult result);
    }

    public static class FavoritesServiceProxyFactory
    {
        public static IFavoriteFieldsServiceProxy GetFavoriteFieldsServiceProxy()
        {
            return new FavoriteFieldsService();
        }
    }
}
