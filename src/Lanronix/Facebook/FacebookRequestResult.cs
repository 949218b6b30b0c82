using System.Collections.Generic;

namespace Lanronix.Facebook
{
    /// <summary>
    /// The answer of a request dialog, parsed from the network's raw result: an object with the
    /// request id and the recipients reached ("to"), or a "cancelled" flag, or an "error".
    /// </summary>
    public class FacebookRequestResult
    {
        public List<string> recipients;
        public RequestErrorType errorType;

        public FacebookRequestResult(bool success, string text)
        {
            Dictionary<string, object> result = Json.Deserialize(text) as Dictionary<string, object>;
            object value = null;
            if (result != null && result.TryGetValue("cancelled", out value) && value is bool && (bool)value)
            {
                errorType = RequestErrorType.UserCanceled;
            }
            else if (!success || result == null || result.ContainsKey("error"))
            {
                errorType = RequestErrorType.Failed;
            }
            else
            {
                errorType = RequestErrorType.None;
                List<object> to = result.TryGetValue("to", out value) ? value as List<object> : null;
                if (to != null && to.Count > 0)
                {
                    recipients = to.ConvertAll(id => id.ToString());
                }
            }
        }

        public bool IsSuccess()
        {
            return errorType == RequestErrorType.None;
        }
    }
}
