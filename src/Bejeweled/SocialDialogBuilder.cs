using System;
using System.Collections.Generic;

namespace Bejeweled
{
    /// <summary>
    /// A social dialog to show: the recipients, the attached data and the handler that gets its
    /// answer. Facebook is the only network and the app request the only dialog, so those
    /// settings and the texts are not kept.
    /// </summary>
    public class SocialDialogBuilder
    {
        public class Configurations
        {
            public SocialDialogType DialogType { get; set; }
        }

        public class Builder
        {
            private readonly SocialDialogBuilder dialog = new SocialDialogBuilder();

            public Builder AddNetwork(SocialNetwork network)
            {
                return this;
            }

            public Builder ConfigMessage(string title, string message, string objectId, bool isAsk)
            {
                return this;
            }

            public Builder AttachData(string data)
            {
                dialog.Data = data;
                return this;
            }

            public Builder WithHandler(Action<bool, string> handler)
            {
                dialog.Handler = handler;
                return this;
            }

            public Builder ConfigRecipients(List<string> recipients)
            {
                dialog.Recipients = recipients;
                return this;
            }

            public Builder SetConfig(Configurations configuration)
            {
                return this;
            }

            public SocialDialogBuilder Build()
            {
                return dialog;
            }
        }

        public string Data { get; private set; }
        public List<string> Recipients { get; private set; }
        public Action<bool, string> Handler { get; private set; }
    }
}
