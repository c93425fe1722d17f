// Stand-in for Sitecore CMS (Sitecore.Kernel): Sheer UI client page; records dialogs and messages, resumes on postback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Sitecore.Web.UI.Sheer
{
    public class ClientPipelineArgs
    {
        internal ClientPipelineArgs(NameValueCollection parameters)
        {
            Parameters = parameters;
        }

        public bool IsPostBack { get; internal set; }

        public NameValueCollection Parameters { get; }

        internal bool Waiting { get; set; }

        public void WaitForPostBack()
        {
            Waiting = true;
        }
    }

    public class ModalDialogOptions
    {
        public ModalDialogOptions(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public string Width { get; set; }

        public string Height { get; set; }

        public bool Response { get; set; }

        public bool ForceDialogSize { get; set; }

        public bool Maximizable { get; set; }
    }

    public static class SheerResponse
    {
        public static void ShowModalDialog(ModalDialogOptions options)
        {
            Context.ClientPage.Dialogs.Add(options);
        }
    }

    public class ClientPage
    {
        private object target;
        private string method;
        private ClientPipelineArgs pending;

        public List<ModalDialogOptions> Dialogs { get; } = new List<ModalDialogOptions>();

        public List<string> Messages { get; } = new List<string>();

        public void Start(object target, string methodName, NameValueCollection parameters)
        {
            this.target = target;
            method = methodName;
            Run(new ClientPipelineArgs(parameters));
        }

        public void PostBack()
        {
            if (pending == null)
            {
                throw new InvalidOperationException("No client pipeline is waiting for a postback.");
            }

            pending.IsPostBack = true;
            pending.Waiting = false;
            Run(pending);
        }

        public void SendMessage(object sender, string message)
        {
            Messages.Add(message);
        }

        private void Run(ClientPipelineArgs args)
        {
            Sitecore.Configuration.Factory.Invoke(() => Sitecore.Configuration.Factory.FindMethod(target, method, 1).Invoke(target, new object[] { args }));
            pending = args.Waiting ? args : null;
        }
    }
}
