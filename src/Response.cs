/*
 * Holds either a result or an error. HasErrors depends only on Errors being non-null.
 */
namespace Evritra.XR.Core
{

    public class Response<T>
    {
        public bool HasErrors => Errors != null;
        public T Result { get; set; }
        public ErrorResponse Errors { get; set; }

        public Response() { }

        public Response(T result)
        {
            Result = result;
        }

        public static Response<T> CreateErrorResponse(string errorMsg)
        {
            // Result stays default(T), for example null for reference types.
            return new Response<T>()
            {
                Errors = new ErrorResponse { ErrorMessage = errorMsg }
            };
        }
    }
}
