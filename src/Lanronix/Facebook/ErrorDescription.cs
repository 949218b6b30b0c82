using System.Collections.Generic;

namespace Lanronix.Facebook
{
    /// <summary>
    /// Why a send is over its limits: the friends at their per-friend limit, how far the send goes
    /// past the per-period limit, and the seconds until a time-span limit resets.
    /// </summary>
    public class ErrorDescription
    {
        public List<string> FbIdsWithErrors;
        public long waitInSeconds;
        public int totalExceedAmount;

        public void AddIdsWithErrors(List<string> ids)
        {
            if (FbIdsWithErrors == null)
            {
                FbIdsWithErrors = new List<string>();
            }
            FbIdsWithErrors.AddRange(ids);
        }
    }
}
