// Stand-in for the phone's dialog windows: an alert, action sheet or prompt the app opened, waiting for the user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Headless
{
    public sealed class Dialog
    {
        private readonly Action<string> answer;

        internal Dialog(string kind, string title, string message, IEnumerable<string> buttons, string cancel, Action<string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            Cancel = cancel;
            this.answer = answer;
        }

        /// <summary>"Alert", "ActionSheet" or "Prompt".</summary>
        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons as shown, the cancel button last.</summary>
        public IReadOnlyList<string> Buttons { get; }

        public string Cancel { get; }

        /// <summary>For a prompt: the text shown in the field before the user types.</summary>
        public string InitialValue { get; internal set; }

        public string Placeholder { get; internal set; }

        /// <summary>The task the app awaits, which the answer completes.</summary>
        internal System.Threading.Tasks.Task Answered { get; set; }

        internal bool IsOpen { get; private set; } = true;

        /// <summary>
        /// The user's answer: a button's text or its 1-based number. For a prompt the reply is the entered
        /// text (accepted with OK), and the cancel button's text cancels. Call on the UI thread.
        /// </summary>
        public void Answer(string reply)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The dialog is closed");
            }
            if (Kind != "Prompt" || reply == Cancel)
            {
                var button = Buttons.FirstOrDefault(b => string.Equals(b, reply?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (button == null && int.TryParse(reply, out var number) && number >= 1 && number <= Buttons.Count)
                {
                    button = Buttons[number - 1];
                }
                reply = button ?? throw new ArgumentException($"\"{reply}\" is none of the buttons: {string.Join(", ", Buttons)}");
            }
            IsOpen = false;
            answer(reply);
        }

        public override string ToString()
            => $"{Kind}: {Title}{(Title != null && Message != null ? " - " : "")}{Message} [{string.Join(" | ", Buttons)}]";
    }
}
