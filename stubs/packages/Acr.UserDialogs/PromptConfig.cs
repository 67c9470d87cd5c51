// Stand-in for Acr.UserDialogs' PromptConfig (not served by NuGet here): a text prompt and what to do with the answer.
using System;

namespace Acr.UserDialogs
{
    public class PromptConfig
    {
        public string Message { get; set; }

        public string Placeholder { get; set; }

        public InputType InputType { get; set; }

        public bool IsCancellable { get; set; }

        public string CancelText { get; set; }

        public string OkText { get; set; }

        public Action<PromptResult> OnAction { get; set; }
    }
}
