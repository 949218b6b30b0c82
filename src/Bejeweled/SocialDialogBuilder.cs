using System;
using System.Collections.Generic;

namespace Bejeweled
{
    /// <summary>
    /// A social dialog to show: the networks, texts, recipients, attached data and the handler that
    /// gets its answer.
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
                dialog.Networks.Add(network);
                return this;
            }

            public Builder ConfigMessage(string title, string message, string objectId, bool isAsk)
            {
                dialog.Title = title;
                dialog.Message = message;
                dialog.ObjectId = objectId;
                dialog.IsAsk = isAsk;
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
                dialog.DialogType = configuration.DialogType;
                return this;
            }

            public SocialDialogBuilder Build()
            {
                return dialog;
            }
        }

        public List<SocialNetwork> Networks { get; private set; } = new List<SocialNetwork>();
        public SocialDialogType DialogType { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string ObjectId { get; private set; }
        public bool IsAsk { get; private set; }
        public string Data { get; private set; }
        public List<string> Recipients { get; private set; }
        public Action<bool, string> Handler { get; private set; }
    }
}
