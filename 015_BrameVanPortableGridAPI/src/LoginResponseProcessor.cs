using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;


namespace BrameVan.Portable.GridAPI
{
    //This class processes login message from the server and instantiates an object of LoginResponse class.
    class LoginResponseProcessor
    {
        /// <summary>
        /// Errors are not caught here. Invalid JSON throws to the caller.
        /// </summary>
        public static LoginResponse Parse(string JsonMessageText)
        {
            JObject JAObject = JObject.Parse(JsonMessageText);
            LoginResponse ResponseObj = new LoginResponse(JAObject);
            return ResponseObj;
        }
    }
}
